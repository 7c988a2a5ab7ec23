/*
 * Covers the library side of CAPEmpDAL: subjects, issue rules and fines, suppliers and projects,
 * books and their accession numbers, and lending to students, staff and departments. It also
 * covers journals, purchase orders, the book bank, budgets and reports. Each test begins a
 * WebRequest and builds a StaffAndBooks environment with using var, so it is disposed when the
 * test ends. The environment supplies the suffix, an accession prefix, a class, a department and a
 * designation, plus helpers that add books, students and employees. Assertions and table lookups
 * come from TableAssertBase. Fine settings and issue rules are shared, so tests that depend on
 * them apply StandardFines first.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

/// <summary>
/// DisableParallelization makes xUnit run this collection apart from all other collections, so no
/// other test runs while these change the shared library settings.
/// </summary>
[CollectionDefinition("StaffOffice", DisableParallelization = true)]
public class StaffOfficeCollection { }

[Collection("StaffOffice")]
public class LibraryTests : TableAssertBase
{
    /// <summary>
    /// Sets the fines back to one fixed set. The checks below show that the second value is
    /// LendingPeriod, the fourteenth NTSLPeriod and the last ExcludeSundays.
    /// </summary>
    static void StandardFines(CAPEmpDAL dal) =>
        Ok(dal.UpdateLibraryFines(2, 14, 7, 1, 14, 2, 5, 100, 180, 1, 180, 1, 30, 30, false));

    [Fact]
    public void SubjectsTicketRulesAndFineSettingsAreKept()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // Id 0 adds a subject; the same name again gives Dup, and an update by id changes the call
        // number.
        Ok(dal.InsertUpdateLibrarySubjects(0, "Sub " + o.Sfx, "004"));
        Eq(Dup, dal.InsertUpdateLibrarySubjects(0, "Sub " + o.Sfx, "004"));
        // Id finds the row whose first column matches and returns the value of the named column.
        int sub = Id(dal.GetLibrarySubjects(), "SubjectName", "Sub " + o.Sfx, "SubjectId");
        Ok(dal.InsertUpdateLibrarySubjects(sub, "Subject " + o.Sfx, "004.1"));
        Eq("004.1", Row(dal.GetLibrarySubjects(), "SubjectId", sub)["CallNo"]);
        Ok(dal.DeleteLibrarySubject(sub));
        Assert.False(Has(dal.GetLibrarySubjects(), "SubjectId", sub));

        // A rule's second argument is its IssueBooks count; it is set for a course or, with course
        // 0, for a designation, and a second rule for the same course gives Dup.
        Ok(dal.UpdateLibraryRules(0, 3, 1, 2, o.Cls.CourseId, 0, 1));
        Eq(Dup, dal.UpdateLibraryRules(0, 4, 1, 2, o.Cls.CourseId, 0, 1));
        Ok(dal.UpdateLibraryRules(0, 5, 2, 0, 0, o.DesigId, 0));
        // Table 0 holds course rules, table 1 designation rules and table 2 the fine settings.
        DataSet rules = dal.GetLibraryRules();
        int serial = Id(rules.Tables[0], "CourseId", o.Cls.CourseId, "SerialNo");
        Eq(5, I(Row(rules.Tables[1], "DesignationId", o.DesigId)["IssueBooks"]));
        Ok(dal.UpdateLibraryRules(serial, 4, 1, 2, o.Cls.CourseId, 0, 1));
        Eq(4, I(Row(dal.GetLibraryRules().Tables[0], "SerialNo", serial)["IssueBooks"]));
        Ok(dal.DeleteLibraryRule(serial));
        Assert.False(Has(dal.GetLibraryRules().Tables[0], "SerialNo", serial));

        // Only the second value, the fourteenth value and the last flag differ from StandardFines,
        // and each is read back.
        Ok(dal.UpdateLibraryFines(2, 15, 7, 1, 14, 2, 5, 100, 180, 1, 180, 1, 30, 20, true));
        DataRow f = dal.GetLibraryRules().Tables[2].Rows[0];
        Eq(15, I(f["LendingPeriod"]));
        Eq(20, I(f["NTSLPeriod"]));
        Eq(1, I(f["ExcludeSundays"]));
        // Restores the standard set so other tests see the same fines.
        StandardFines(dal);
    }

    [Fact]
    public void SuppliersAndProjectReportsArePutInListedChangedAndRemoved()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // The supplier's type goes from 'B' to 'J', after which the list shows it for 'J' and 'T'
        // but not for 'B'.
        Ok(dal.InsertUpdateBooksSupplier(0, "Books Co " + o.Sfx, "Hyd", "040", "b@c.in", "Rao", 'B', '-'));
        Eq(Dup, dal.InsertUpdateBooksSupplier(0, "Books Co " + o.Sfx, "", "", "", "", 'B', '-'));
        int sup = Id(dal.GetBooksSuppliersList(), "SupplierName", "Books Co " + o.Sfx, "SupplierId");
        Ok(dal.InsertUpdateBooksSupplier(sup, "Books Co " + o.Sfx, "Vizag", "040", "b@c.in", "Rao", 'J', 'M'));
        Eq("Vizag", dal.GetBooksSupplier(sup).Rows[0]["Address"]);
        Assert.True(Has(dal.GetBooksSuppliersList('J'), "SupplierId", sup));
        Assert.False(Has(dal.GetBooksSuppliersList('B'), "SupplierId", sup));
        Assert.True(Has(dal.GetBooksSuppliersList('T'), "SupplierId", sup));
        Ok(dal.DeleteBooksSupplier(sup));
        Eq(0, dal.GetBooksSupplier(sup).Rows.Count);

        // Only the second project has a non-empty last argument, and the 'O' list returns it
        // alone.
        Ok(dal.InsertUpdateProject(0, 3, o.Cls.CourseId, o.Cls.BranchId, 2024, "Robot " + o.Sfx, "Dr Rao", "A, B, C", ""));
        Ok(dal.InsertUpdateProject(0, 2, o.Cls.CourseId, o.Cls.BranchId, 2024, "Cloud " + o.Sfx, "Mr Das", "D, E", "Infosys"));
        int p = Id(dal.GetProjectsList(), "Title", "Robot " + o.Sfx, "SlNo");
        Ok(dal.InsertUpdateProject(p, 4, o.Cls.CourseId, o.Cls.BranchId, 2024, "Robot " + o.Sfx, "Dr Rao", "A, B, C, F", ""));
        // Updating by SlNo changes the team size to 4.
        Eq(4, I(dal.GetProjectsList(p).Rows[0]["TeamSize"]));
        Eq(2, dal.GetProjectsList(o.Cls.CourseId, 2024, o.Cls.BranchId, 'A').Tables[0].Rows.Count);
        Eq("Cloud " + o.Sfx, One(dal.GetProjectsList(o.Cls.CourseId, 0, 0, 'O').Tables[0])["Title"]);
        Eq(p, I(One(dal.ProjectSearch("Robot " + o.Sfx))["ProjectId"]));
        Eq("Dr Rao", dal.GetProjectDetails(p).Rows[0]["ProjectGuide"]);
        Ok(dal.DeleteProject(p));
        Eq(0, dal.GetProjectsList(p).Rows.Count);
    }

    [Fact]
    public void BooksAreEnteredImportedFoundChangedAndMerged()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // The prefix is unused at first, so the current number is 0; the helper's three accessions
        // raise it to 3.
        string t = "Compilers " + o.Sfx, a1 = o.Prefix + "1";
        Eq(0, dal.GetCurrentAccNumber(o.Prefix));
        int sl = o.Book(t, 2, 1);
        Eq(3, dal.GetCurrentAccNumber(o.Prefix));
        char st;
        // The first accession reports status 'A', the third 'R', and an unknown number 'N'.
        DataTable b = dal.GetBookDetails(a1, out st, true);
        Eq('A', st);
        Eq(t, b.Rows[0]["Title"]);
        Eq("Pub " + o.Sfx, b.Rows[0]["Publisher"]);
        dal.GetBookDetails(o.Prefix + "3", out st, true);
        Eq('R', st);
        dal.GetBookDetails("NONE" + o.Sfx.Substring(0, 2), out st, false);
        Eq('N', st);

        int titleId = I(b.Rows[0]["TitleId"]), authorId = I(b.Rows[0]["AuthorId"]);
        int max;
        // Id 0 with the existing title and author ids and accession a1 edits that book in place:
        // the edition changes while a1 keeps its SlNo.
        Ok(dal.InsertUpdateBook(0, "005", t, "Author " + o.Sfx, "3rd", "1", 2022, "Pub " + o.Sfx, 0, "ISBN", "500", "R2", "S2", "GN", '-', "",
            titleId, authorId, 0, out max, a1, o.DeptId, "INV" + o.Sfx, "06-Mar-2024", "330", 0, "A4", 1, 0, o.Prefix, "BK", o.Cls.CourseId, "", 0, "INR",
            "005.13", "", "Author " + o.Sfx, o.DeptId.ToString(), 0, "Delhi"));
        Eq("3rd", dal.GetBookDetails(a1).Rows[0]["Edition"]);
        Eq(sl, TestDb.Int("select SlNo from tblLibraryAccNumbers where AccNo=@p0", a1));

        int imported;
        // Imports one book whose accession number starts at 10; imported receives its SlNo.
        Ok(dal.ImportBooks("006", "Networks " + o.Sfx, "1st", "1", 2021, "Pub " + o.Sfx, "ISBN2", "300", "R3", "S3", "GN", "", "INV" + o.Sfx,
            "07-Mar-2024", "200", 0, "A4", 1, o.Prefix, "BK", "", 0, "INR", "006.1", "Tanen " + o.Sfx + ", Wetherall", "", "Subj " + o.Sfx, "Department " + o.Sfx,
            "Supplier " + o.Sfx, out imported, 1, 0, 10, false, 0, "Mumbai", ""));
        Assert.True(imported > 0);
        Eq("Networks " + o.Sfx, dal.GetBookDetails(o.Prefix + "10").Rows[0]["Title"]);
        Eq("Department " + o.Sfx, dal.GetBookDetails(o.Prefix + "10").Rows[0]["DepartmentName"]);

        // All three accessions of the title count as available.
        Eq(3, I(Row(dal.BookSearch('T', t, "GN"), "SlNo", sl)["Available"]));
        Assert.True(Has(dal.BookSearch('A', "Tanen " + o.Sfx, "-"), "SlNo", imported));
        Assert.True(Has(dal.BookSearch("006", "Networks " + o.Sfx), "SlNo", imported));
        Assert.True(Has(dal.BookSearch('D', o.DeptId, o.Cls.CourseId, "-"), "SlNo", sl));
        Assert.True(Has(dal.SearchBookTitle("005.13"), "TitleId", titleId));
        Eq(1, dal.SearchBookTitle("", t).Rows.Count);
        Assert.True(Has(dal.SearchBookAuthor(), "AuthorId", authorId));
        Eq(1, dal.SearchBookAuthor("Author " + o.Sfx).Rows.Count);
        Assert.True(dal.SearchBookPublisher().Rows.Count > 0);
        Eq(1, dal.SearchBookPublisher("Pub " + o.Sfx).Rows.Count);
        Eq("Mumbai", Row(dal.GetPublisherPlaces(), "PlaceName", "Mumbai")["PlaceName"]);
        Eq(3, dal.GetAccNos(titleId, authorId, 0).Rows.Count);
        Assert.True(Has(dal.GetAccNos(), "AccNo", a1));
        // A numeric range 1 to 2 with the prefix, or a comma list of full numbers, each finds two
        // accessions.
        Eq(2, dal.AccessionNoSearch(1, 2, o.Prefix, "").Rows.Count);
        Eq(2, dal.AccessionNoSearch(0, 0, "", a1 + "," + o.Prefix + "10").Rows.Count);
        Eq(3, dal.ShowEntryTypes('J').Rows.Count);

        // A second title at accession 20, so it gets its own TitleId.
        int copy = o.Book("Compilers copy " + o.Sfx, 1, 0, "GN", 20);
        int dupTitle = TestDb.Int("select TitleId from tblLibraryBooks where SlNo=@p0", copy);
        // The copy's title is in use, so deleting it is refused; DeleteDuplicateTitles instead
        // moves its books under titleId, which then has 4 accessions.
        Eq(InUse, dal.DeleteBookTitleAuthor('T', dupTitle));
        Ok(dal.DeleteDuplicateTitles('T', titleId, dupTitle + ","));
        Eq(4, dal.GetAccNos(titleId, 0, 0).Rows.Count);
        Ok(dal.UpdateBookTitle(titleId, "Compiler Design " + o.Sfx, "005.14", 0, ""));
        Ok(dal.UpdateBookAuthor(authorId, "A. Aho " + o.Sfx));
        Eq("A. Aho " + o.Sfx, Row(dal.GetBookTitlesAndPublishers('A', o.Sfx), "AuthorId", authorId)["AuthorName"]);
        DataSet all = dal.GetBookTitlesAndPublishers();
        Eq(3, all.Tables.Count);
        // Two book records now share the title, though it has four accessions.
        Eq(2, I(Row(all.Tables[0], "TitleId", titleId)["NoOfBooks"]));
        int pub = Id(all.Tables[1], "PublisherName", "Pub " + o.Sfx, "PublisherId");
        Ok(dal.UpdateBookPublisher(pub, "Publisher " + o.Sfx));
        // The renamed publisher still has books, so it cannot be deleted.
        Eq(InUse, dal.DeleteBookTitleAuthor('P', pub));

        // Deleting the copy's only accession removes its book record too.
        Ok(dal.DeleteBookByAccNo(o.Prefix + "20"));
        Eq(0, TestDb.Int("select count(*) from tblLibraryBooks where SlNo=@p0", copy));
        // Runs the given delete; the current number then follows the highest accession left, 10,
        // since 20 is gone.
        Ok(dal.DeleteLibraryBooksAndAccNos("delete from tblLibraryAccNumbers where AccNo='" + o.Prefix + "2'"));
        Eq(10, dal.GetCurrentAccNumber(o.Prefix));
        Assert.False(Has(dal.GetAccNos(), "AccNo", o.Prefix + "2"));
    }

    [Fact]
    public void StudentBorrowsRenewsReturnsLosesAndPaysFines()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // With the standard fines in force, the fine figures below hold.
        StandardFines(dal);
        string roll = "L" + o.Sfx, a1 = o.Prefix + "1", a2 = o.Prefix + "2", a3 = o.Prefix + "3", a4 = o.Prefix + "4";
        int s = o.Student(roll);
        o.Book("Algorithms " + o.Sfx, 3, 1);
        // The course may borrow two books at a time.
        Ok(dal.UpdateLibraryRules(0, 2, 1, 1, o.Cls.CourseId, 0, 1));

        // Both accessions go out in one call with one "I" each, and the due date is left empty.
        Ok(dal.BookIssue(a1 + "," + a2, s, 0, 'G', "01-Mar-2024", "", 1, "I,I"));
        // A third book exceeds the two tickets, while a4 and the already issued a1 are refused as
        // not available.
        Assert.StartsWith("Books exceed the tickets allowed", dal.BookIssue(a3, s, 0, 'G', "01-Mar-2024", "", 1, "I"));
        Assert.StartsWith("Book is not available for issue", dal.BookIssue(a4, s, 0, 'G', "01-Mar-2024", "", 1, "I"));
        Assert.StartsWith("Book is not available for issue", dal.BookIssue(a1, s, 0, 'G', "01-Mar-2024", "", 1, "I"));
        // One extra book for the student raises the allowance to three, so a3 now goes out, with a
        // due date given.
        Ok(dal.SaveStudentExtraBooks(s, 1, 'S'));
        Eq(1, I(dal.ShowStudentExtraIssueBooks(roll).Rows[0]["NoOfBooks"]));
        Ok(dal.BookIssue(a3, s, 0, 'G', "01-Mar-2024", "20-Mar-2024", 1, "I"));
        // Table 0 gives each listed accession's state, table 1 holds three rows and table 2 the
        // allowance of 3.
        DataSet mine = dal.GetBooksForIssue(a1 + "," + a4, s);
        Eq("I", Row(mine.Tables[0], "AccNo", a1)["IssueStatus"]);
        Eq(3, mine.Tables[1].Rows.Count);
        Eq(3, I(mine.Tables[2].Rows[0]["IssueBooks"]));

        DataSet issues = dal.GetStudentBookIssues(roll);
        Eq("Student " + roll, issues.Tables[0].Rows[0]["StudentName"]);
        Eq("20-Mar-2024", Row(issues.Tables[1], "AccNo", a3)["DueDate"]);
        Eq(3, I(issues.Tables[2].Rows[0]["UsedIssueBooks"]));
        int i1 = Id(issues.Tables[1], "AccNo", a1, "IssueId"), i2 = Id(issues.Tables[1], "AccNo", a2, "IssueId"), i3 = Id(issues.Tables[1], "AccNo", a3, "IssueId");
        char st;
        // While issued, the accession reports status 'I'.
        dal.GetBookDetails(a1, out st, true);
        Eq('I', st);
        Eq(roll, dal.GetIssueBookDetails(a1).Rows[0]["RollNo"]);
        string err;
        Eq(2, dal.GetIssueBookDetails(a1, out err).Tables.Count);
        Eq(3, dal.BookCrossCheck(a1).Tables.Count);
        // a1's due date was left empty at issue, so it falls fourteen days later, the
        // LendingPeriod of StandardFines.
        Eq("15-Mar-2024", dal.GetIssueBookDetails(a1, i1, 'S').Rows[0]["DueDate"]);
        Eq(roll, dal.GetIssueBookDetails(a1, i1).Rows[0]["RollNo"]);

        double fine; int days;
        // On the given return day a1 is 21 days late and the fine is 56; GetIssueBooks reports the
        // same amount.
        Ok(dal.GetLibraryFine(s, i1, "05-Apr-2024", out fine, out days));
        Eq(21, days);
        Eq(56, fine);
        Eq(56m, D(Row(dal.GetIssueBooks(a1 + "," + a2, "05-Apr-2024"), "AccNo", a1)["FineAmount"]));

        Ok(dal.BookRenewal(i3, 0));
        // Returned with a fine of 56 and 20 as the fourth argument, a1 is left with 36 due; a2
        // goes back through the bulk form.
        Ok(dal.BookReturn(s, a1, 56, 20, "01-Mar-2024", i1, true, "05-Apr-2024", 1));
        Ok(dal.SaveBulkBookReturn(new[] { a2 }, new[] { "56" }, new[] { "0" }, new[] { "01/03/2024" }, new[] { i2 }, new[] { "S" }, new[] { s },
            "05-Apr-2024", 1));
        // Returning a1 again is refused as not issued.
        Assert.StartsWith("Book is not issued", dal.BookReturn(s, a1, 0, 0, "01-Mar-2024", i1, true, "", 1));

        DataSet dues = dal.ShowStudentLibraryFines(roll);
        Eq(36m, D(Row(dues.Tables[1], "AccNo", a1)["fineamount"]));
        // One payable row of 10 against a2's return id, inside a receipt of 40.
        var payable = new DataTable();
        payable.Columns.Add("fineamount"); payable.Columns.Add("returnid");
        payable.Rows.Add(10, Row(dues.Tables[1], "AccNo", a2)["returnid"]);
        int receipt;
        Ok(dal.SaveLibraryFine(s, "06-Apr-2024", 40, "Cash", out receipt, 1, payable));
        Assert.True(receipt > 0);
        dues = dal.ShowStudentLibraryFines(roll);
        // After paying, one due row of 6 remains, and the receipt amount of 40 shows in table 2.
        Eq(6m, D(dues.Tables[1].Rows.Cast<DataRow>().Single()["fineamount"]));
        Eq(40m, D(dues.Tables[2].Rows[0]["Amount"]));

        // The bulk renewal brings a3 to two renewals; a further renewal, bulk or single, is
        // refused.
        Ok(dal.SaveBulkBookRenewal(new[] { i3 }, new[] { "0" }, new[] { s }, "", new[] { "0" }, 1));
        Eq(2, TestDb.Int("select Renewals from tblLibraryIssues where IssueId=@p0", i3));
        Assert.NotEqual("", dal.SaveBulkBookRenewal(new[] { i3 }, new[] { "0" }, new[] { s }, "", new[] { "0" }, 1));
        Assert.StartsWith("No more renewals allowed", dal.BookRenewal(i3, 0));
        // Marking a3 lost sets its status to 'L'.
        Ok(dal.InsertLostBook(s, i3, a3, false, 0, 450, 450, true));
        dal.GetBookDetails(a3, out st, false);
        Eq('L', st);
        // a1 goes out again with a due date already past, so it shows on the due list.
        Ok(dal.BookIssue(a1, s, 0, 'G', "01-Jan-2024", "15-Jan-2024", 1, "I"));
        Assert.True(Has(dal.DueList(), "AccNo", a1));

        string name, branch, sem;
        // The student's history has four issues: a1, a2, a3 and a1 again.
        DataTable hist = dal.ShowStudentAccessionHistory(roll, out name, out branch, out sem);
        Eq("Student " + roll, name);
        Eq(4, hist.Rows.Count);
        double total;
        // The two numbers act as a row range: 1 to 10 returns both of a1's issues out of a total
        // of 2, and 2 to 2 returns one.
        Eq(2, dal.ShowAccessionHistory(a1, 1, 10, out total).Rows.Count);
        Eq(2, total);
        Eq(1, dal.ShowAccessionHistory(a1, 2, 2, out total).Rows.Count);

        // With true, the student's three issues in the month are listed; with false, none are.
        DataSet rep = dal.GetIssuesReport("01-Mar-2024", "31-Mar-2024", true, false);
        Eq(3, rep.Tables[0].Rows.Cast<DataRow>().Count(r => r["RollNo"].ToString() == roll));
        Assert.Empty(dal.GetIssuesReport("01-Mar-2024", "31-Mar-2024", false, false).Tables[0].Rows.Cast<DataRow>().Where(r => r["RollNo"].ToString() == roll));
        Eq(2, dal.GetReturnsReport("05-Apr-2024", "05-Apr-2024").Tables[0].Rows.Cast<DataRow>().Count(r => r["RollNo"].ToString() == roll));
        Eq(2, dal.GetFinesReport("01-Apr-2024", "30-Apr-2024").Rows.Cast<DataRow>().Count(r => r["RollNo"].ToString() == roll));
        Eq(40m, D(dal.GetLibraryFinesPaidReport("01-Apr-2024", "30-Apr-2024", roll, "").Rows[0]["Amount"]));
        // The day gives four tables, with the student's two returns in table 1.
        DataSet day = dal.GetLibraryDayTransactions("05/04/2024");
        Eq(4, day.Tables.Count);
        Eq(2, day.Tables[1].Rows.Cast<DataRow>().Count(r => r["RollNo"].ToString() == roll));
        Assert.Single(dal.GetLibraryBestUser('S').Tables);
    }

    [Fact]
    public void StaffBorrowWithinTheirDesignationsTickets()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        StandardFines(dal);
        int e = o.Employee("Reader " + o.Sfx);
        string code = o.Code("Reader " + o.Sfx), a1 = o.Prefix + "1", a2 = o.Prefix + "2";
        o.Book("Staff Book " + o.Sfx, 2, 0);
        // The designation may borrow one book.
        Ok(dal.UpdateLibraryRules(0, 1, 0, 0, 0, o.DesigId, 0));
        // Staff borrow with student 0, the employee id and blank dates; a second book exceeds the
        // one ticket.
        Ok(dal.BookIssue(a1, 0, e, ' ', "", "", 1, "I"));
        Assert.StartsWith("Books exceed the tickets allowed", dal.BookIssue(a2, 0, e, ' ', "", "", 1, "I"));
        DataSet ds = dal.GetStaffBookIssues(code);
        Eq("Reader " + o.Sfx, ds.Tables[0].Rows[0]["EmployeeName"]);
        // The staff due date defaults to thirty days from today, formatted dd-MMM-yyyy.
        Eq(DateTime.Today.AddDays(30).ToString("dd-MMM-yyyy"), ds.Tables[1].Rows[0]["DueDate"]);
        Ok(dal.BookReturn(e, a1, 0, 0, "", 0, false, "", 1));
        string ecode, ename;
        // The 'T' history holds the one returned issue and gives back the code and name.
        Eq(1, dal.ShowStaffAccessionHistory(e, out ecode, out ename, 'T').Rows.Count);
        Eq(code, ecode);
        Eq("Reader " + o.Sfx, ename);
        Eq(0, dal.GetStaffBookIssues(code).Tables[1].Rows.Count);
    }

    [Fact]
    public void JournalsAreSubscribedReceivedSearchedAndBoundIntoBackVolumes()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // The subscription runs from forty days ago to 320 days ahead, so it is current.
        string jt = "Journal " + o.Sfx, from = DateTime.Today.AddDays(-40).ToString("dd-MMM-yyyy"), to = DateTime.Today.AddDays(320).ToString("dd-MMM-yyyy");
        Eq(8, dal.GetPeriodicities().Rows.Count);
        // With ids 0 and names given, the title, supplier and publisher are made from the names;
        // the update then passes their ids with empty names.
        Ok(dal.SaveSubscription(0, 0, jt, 4, 0, from, to, 1200, "JSupplier " + o.Sfx, "JL", "SUB1", 0, "JPub " + o.Sfx, 'T', 'I', "", "", o.DeptId,
            "INR", 'C', "Editor", "Addr"));
        int title = Id(dal.GetJournalTitles(o.Sfx), "Title", jt, "TitleId");
        DataRow sub = One(dal.GetSubscriptions(DateTime.Today.AddDays(-40).Year, o.DeptId));
        int serial = I(sub["SerialNo"]), sup = I(sub["SupplierId"]), pub = I(sub["PublisherId"]);
        Ok(dal.SaveSubscription(serial, title, jt, 4, sup, from, to, 1500, "", "JL", "SUB1", pub, "", 'T', 'I', "CH1", from, o.DeptId, "INR", 'Q',
            "Editor", "Addr"));
        Eq(1500m, D(Row(dal.GetSubscriptions(), "SerialNo", serial)["Amount"]));
        Assert.True(Has(dal.GetSubscriptions('I'), "SerialNo", serial));
        // Listing by the end month, and by expiry within 400 days but not within 30, matches an
        // end 320 days ahead.
        Assert.True(Has(dal.GetSubscriptions(DateTime.Today.AddDays(320).ToString("MMyyyy")), "SerialNo", serial));
        Assert.True(Has(dal.GetSubscriptions(400), "SerialNo", serial));
        Assert.False(Has(dal.GetSubscriptions(30), "SerialNo", serial));
        Assert.True(Has(dal.GetSubscriptions('I', 'T'), "SerialNo", serial));
        Eq(1, dal.GetSubscriptions(o.DeptId, 4, title).Rows.Count);
        Eq(1, dal.SearchJournalTitles(o.DeptId, "JL", 4, 'I').Rows.Count);
        Eq(1, dal.SearchJournalTitles(o.DeptId, 0).Rows.Count);
        // A period whose end comes before its start is refused.
        Assert.StartsWith("Invalid subscription period", dal.SaveSubscription(0, title, "", 4, sup, to, from, 1, "", "JL", "", pub, "", 'T', 'I', "", "", o.DeptId, "", 'C', "", ""));

        // Records one received issue for the subscription; UpdateJournal then sets volume 13 and
        // number 3.
        Ok(dal.InsertJournal(0, o.DeptId, "JL", 'I', 1, pub, sup, 4, DateTime.Today.AddDays(-10).ToString("dd-MMM-yyyy"), "12", "2", "Librarian", title,
            "", 100, "-", 0, serial, "INR"));
        int j = I(One(dal.GetJournalsBySubscription(serial))["SlNo"]);
        Ok(dal.UpdateJournal(j, "13", "3", "01-Mar-2024", "", "CD", 1));
        Eq("13", dal.GetSubscriptions(o.DeptId, 4, title, "JL", 'I').Rows[0]["Volume"]);
        DataSet got = dal.GetJournal(o.DeptId, 4, title);
        Eq("3", got.Tables[1].Rows[0]["SerialNo"]);
        Assert.True(Has(dal.JournalSearch("JL", 'I', 'T').Tables[1], "SlNo", j));
        Assert.True(Has(dal.JournalSearch("-", '-', '-').Tables[0], "SerialNo", serial));
        Eq(title, I(dal.OPACSearchForJournal("TI", jt, '-').Rows[0]["JournalId"]));
        Eq(1, dal.OPACSearchJournalDetails(title, "JL", '-').Rows.Count);
        // The year's missing-journals list counts one received issue.
        Eq(1, I(Row(dal.GetMissingJournals(DateTime.Today.Year), "SerialNo", serial)["Received"]));
        // A subscription with a received issue cannot be deleted until that issue is deleted.
        Eq(InUse, dal.DeleteSubscription(serial));
        Ok(dal.DeleteJournal(j));
        Ok(dal.DeleteSubscription(serial));

        // The new back volume number is the current maximum plus one, which then becomes the
        // maximum.
        int next = int.Parse(dal.GetMaxVolumeNo()) + 1;
        Ok(dal.SaveBackVolume('I', 0, next.ToString(), title, 0, "BV" + o.Sfx, "01-Jan-2023", "30-Jun-2023", 1, 6, 'I', 'B'));
        Eq(next.ToString(), dal.GetMaxVolumeNo());
        int bv = Id(dal.GetBackVolumes(), "AccNo", "BV" + o.Sfx, "SerialNo");
        // A date inside the volume's period finds it, and one a year later does not.
        Assert.True(Has(dal.GetBackVolumes("15-Mar-2023"), "SerialNo", bv));
        Assert.False(Has(dal.GetBackVolumes("15-Mar-2024"), "SerialNo", bv));
        // The update stretches the period, and JPeriod1 holds its end.
        Ok(dal.SaveBackVolume('U', bv, next.ToString(), title, 0, "BV" + o.Sfx, "01-Jan-2023", "31-Dec-2023", 1, 12, 'I', 'B'));
        Eq("31-Dec-2023", Row(dal.GetBackVolumes(), "SerialNo", bv)["JPeriod1"]);
        Ok(dal.DeleteBackVolume(bv));
    }

    [Fact]
    public void RequisitionBecomesAnOrderAndBooksAreReceivedAgainstIt()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Hod " + o.Sfx);
        Ok(dal.InsertUpdateBooksSupplier(0, "PO Supplier " + o.Sfx, "", "", "", "", 'B', '-'));
        int sup = Id(dal.GetBooksSuppliersList(), "SupplierName", "PO Supplier " + o.Sfx, "SupplierId");
        // Tbl takes plain column names here; the 5 and 3 copies make the order's 8.
        var req = Tbl("Title", "Author", "Publisher", "Edition", "NoOfCopies");
        req.Rows.Add("DBMS " + o.Sfx, "Navathe", "Pearson", "7", 5);
        req.Rows.Add("OS " + o.Sfx, "Galvin", "Wiley", "9", 3);
        Ok(dal.SaveLibraryRequisition(0, o.DeptId, e, req));
        int serial = I(One(dal.ShowLibraryRequisitions(o.DeptId))["SerialNo"]);
        Assert.True(Has(dal.ShowLibraryRequisitions(), "SerialNo", serial));
        Eq(2, dal.ShowLibraryRequisitionDetails(serial).Tables[1].Rows.Count);
        DataTable lines = dal.ShowLibraryRequisitionDetails(serial, true).Tables[1].Copy();
        lines.Rows[0]["Cost"] = 650;

        // Ordering against the requisition turns its status to "O"; the same PO number again gives
        // Dup.
        Ok(dal.InsertLibraryPurchaseOrder("PO" + o.Sfx, "10-Mar-2024", "urgent", lines, sup, 0, serial));
        Eq("O", dal.ShowLibraryRequisitions(o.DeptId).Rows[0]["Status"]);
        Eq(Dup, dal.InsertLibraryPurchaseOrder("PO" + o.Sfx, "10-Mar-2024", "", lines.Copy(), sup, 0));
        DataRow po = Row(dal.GetLibraryPOList(), "PONumber", "PO" + o.Sfx);
        Eq(8, I(po["Ordered"]));
        int poId = I(po["POId"]);
        DataTable det = dal.GetLibraryPODetails(poId);
        Eq(650m, D(Row(det, "Title", "DBMS " + o.Sfx)["Cost"]));

        var rec = Tbl("ReceiptId", "PODetailId", "Quantity", "Cost");
        // 5 DBMS copies at 650 each cost 3250; afterwards OS still has 3 pending and the order
        // shows 5 received.
        rec.Rows.Add(0, Row(det, "Title", "DBMS " + o.Sfx)["PODetailId"], 5, 3250);
        Ok(dal.InsertLibraryReceipt(poId, "20-Mar-2024", rec, "B" + o.Sfx.Substring(0, 4)));
        Eq(3, I(Row(dal.GetLibraryPODetails(poId), "Title", "OS " + o.Sfx)["Pending"]));
        Eq(5, I(Row(dal.GetLibraryPOList(), "POId", poId)["Received"]));

        Ok(dal.DeleteLibraryRequisition(serial));
        Eq(0, dal.ShowLibraryRequisitions(o.DeptId).Rows.Count);
    }

    [Fact]
    public void BooksLentToADepartmentAreListedAndTakenBack()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        string a1 = o.Prefix + "1", a2 = o.Prefix + "2";
        o.Book("Dept Book " + o.Sfx, 3, 0);
        // Two accessions lent to the department in one issue, each line with IssueId 0.
        var dt = new DataTable();
        dt.Columns.Add("IssueId", typeof(int)); dt.Columns.Add("AccNo");
        dt.Rows.Add(0, a1); dt.Rows.Add(0, a2);
        Ok(dal.SaveDepartmentIssues(o.DeptId, "01-Mar-2024", dt));
        // Saving the same lines again returns an error, and the department still has a single
        // issue.
        Assert.NotEqual("", dal.SaveDepartmentIssues(o.DeptId, "02-Mar-2024", dt));
        Eq(1, TestDb.Int("select count(*) from tblLibraryDeptIssues where DepartmentId=@p0", o.DeptId));
        // Without a date range the department has two books and a count of 2; a range starting
        // after the issue day finds none.
        DataSet ds = dal.ShowDepartmentBooks(o.DeptId, "", "");
        Eq(2, ds.Tables[0].Rows.Count);
        Eq(2, I(ds.Tables[1].Rows[0]["NoOfBooks"]));
        Eq(0, dal.ShowDepartmentBooks(o.DeptId, "02-Mar-2024", "31-Mar-2024").Tables[0].Rows.Count);
        Eq("Department " + o.Sfx, dal.GetDeptIssueBookDetails(a1).Rows[0]["DepartmentName"]);
        // 'N' lists a3, the accession not lent; after a2 is set to 'M', the 'M' list shows it.
        Eq(o.Prefix + "3", One(dal.ShowMissiongDepartmentAccNos('N', o.DeptId))["AccNo"]);
        TestDb.Exec("update tblLibraryAccNumbers set BookStatus='M' where AccNo=@p0", a2);
        Eq(a2, One(dal.ShowMissiongDepartmentAccNos('M', o.DeptId))["AccNo"]);
        // Takes both books back through a comma list.
        Ok(dal.ReturnDepartmentBooks(a1 + "," + a2));
        Eq(0, dal.ShowDepartmentBooks(o.DeptId, "", "").Tables[0].Rows.Count);
    }

    [Fact]
    public void BookBankMembersOweTheBookBankFeeAndAreListed()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int s1 = o.Student("K1" + o.Sfx), s2 = o.Student("K2" + o.Sfx);
        // insert ignore keeps an existing Book Bank head instead of failing on a duplicate key.
        TestDb.Exec("insert ignore into tblRevenueHeads (RevenueName) values ('Book Bank')");
        int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName='Book Bank'");
        // A fee of 500 for the course under that revenue head.
        TestDb.Exec("insert into tblFeeTypes (CourseId, RevenueId, Amount, YearId) values (@p0, @p1, 500, 0)", o.Cls.CourseId, rev);
        // Only s1 is listed as a member and owes the 500, while s2 owes nothing.
        Ok(dal.SaveBookbankStudents(o.Cls.BranchId, o.Cls.Sem1, 1, s1 + ",", false));
        Eq("K1" + o.Sfx, One(dal.ShowBookBankStudents(o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, 0))["RollNo"]);
        Eq(500, TestDb.Int("select sum(Amount) from tblFeesDues where StudentId=@p0 and RevenueId=@p1", s1, rev));
        Eq(0, TestDb.Int("select count(*) from tblFeesDues where StudentId=@p0 and RevenueId=@p1", s2, rev));
        // After an empty list with false, the course-wide list with branch 0 and semester -1
        // returns two rows.
        Ok(dal.SaveBookbankStudents(o.Cls.BranchId, o.Cls.Sem1, 1, "", false));
        Eq(2, dal.ShowBookBankStudents(o.Cls.CourseId, 0, -1, 0).Rows.Count);
        // With true, no member is listed and both students' book bank dues are gone.
        Ok(dal.SaveBookbankStudents(o.Cls.BranchId, o.Cls.Sem1, 1, "", true));
        Eq(0, dal.ShowBookBankStudents(o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, 0).Rows.Count);
        Eq(0, TestDb.Int("select count(*) from tblFeesDues where StudentId in (@p0,@p1) and RevenueId=@p2", s1, s2, rev));
    }

    [Fact]
    public void BudgetsExpensesAndEquipmentAreKept()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // A budget of 50000, then raised to 60000 by its serial.
        Ok(dal.SaveLibraryBudget(0, 50000, "01-Apr-2024", o.DeptId, 'D', 'N', "Budget " + o.Sfx));
        int b = Id(dal.GetLibraryBudget("01-Apr-2024", "30-Apr-2024"), "Remarks", "Budget " + o.Sfx, "SerialNo");
        Ok(dal.SaveLibraryBudget(b, 60000, "01-Apr-2024", o.DeptId, 'D', 'N', "Budget " + o.Sfx));
        Ok(dal.SaveLibraryExpense(0, 2000, "10-Apr-2024", "Exp " + o.Sfx, o.DeptId, 'D', 'N'));
        // An empty date is refused with a message starting "Invalid date".
        Assert.StartsWith("Invalid date", dal.SaveLibraryExpense(0, 1, "", "Bad " + o.Sfx, o.DeptId, ' ', ' '));
        int x = Id(dal.GetLibraryExpenses("01-Apr-2024", "30-Apr-2024"), "Remarks", "Exp " + o.Sfx, "SerialNo");
        Ok(dal.SaveLibraryExpense(x, 2500, "10-Apr-2024", "Exp " + o.Sfx, o.DeptId, 'D', 'N'));
        double opening;
        // From a later start day, the budget dated before it becomes the opening 60000 and only
        // the expense is a row; from the budget's own day both are rows and the opening is 0.
        DataSet ds = dal.GetLibBudgetAndExpenses("05-Apr-2024", "30-Apr-2024", out opening, o.DeptId, '-', '-');
        Eq(60000, opening);
        Eq(2500m, D(ds.Tables[0].Rows.Cast<DataRow>().Single()["Expense"]));
        Eq(2, dal.GetLibBudgetAndExpenses("01-Apr-2024", "30-Apr-2024", out opening, o.DeptId, 'D', 'N').Tables[0].Rows.Count);
        Eq(0, opening);
        Ok(dal.DeleteLibraryExpense(x));
        Ok(dal.DeleteLibraryBudget(b));
        // With both deleted, the year has no rows.
        Eq(0, dal.GetLibBudgetAndExpenses("01-Jan-2024", "31-Dec-2024", out opening, o.DeptId, '-', '-').Tables[0].Rows.Count);

        Ok(dal.SaveLibraryEquipment(0, "Scanner " + o.Sfx, "A4", "HP", "S1", "EQ" + o.Sfx, true, "", "01-Jan-2024"));
        // Same code as the scanner, so refused with Dup despite another description.
        Eq(Dup, dal.SaveLibraryEquipment(0, "Printer " + o.Sfx, "A3", "HP", "S2", "EQ" + o.Sfx, true, "", ""));
        int eq = Id(dal.GetLibraryEquipments(), "EquipDesc", "Scanner " + o.Sfx, "EquipId");
        // InUse false reads back as 0.
        Ok(dal.SaveLibraryEquipment(eq, "Scanner " + o.Sfx, "A4", "HP", "S1", "EQ" + o.Sfx, false, "repair", "01-Jan-2024"));
        Eq(0, I(Row(dal.GetLibraryEquipments(), "EquipId", eq)["InUse"]));
        Ok(dal.DeleteLibraryEquipment(eq));
        Assert.False(Has(dal.GetLibraryEquipments(), "EquipId", eq));
    }

    [Fact]
    public void CatalogueRegistersAndPurchaseReportsShowTheBooks()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        string t = "Catalogue " + o.Sfx, a1 = o.Prefix + "1";
        // Three accessions with accessory "CD", then one more book at accession 6.
        int sl = o.Book(t, 2, 1, "GN", 1, "CD");
        o.Book("Second " + o.Sfx, 1, 0, "GN", 6);
        int titleId = TestDb.Int("select TitleId from tblLibraryBooks where SlNo=@p0", sl);
        int s = o.Student("U" + o.Sfx);

        double n;
        // n returns the count, at least the four new accessions, and the range 1 to n finds a1.
        Assert.True(dal.ShowAccessionRegister(5, out n, "GN").Rows.Count > 0);
        Assert.True(n >= 4);
        Assert.True(Has(dal.ShowAccessionRegister(1, (int)n, "GN"), "AccNo", a1));
        Assert.True(Has(dal.ShowAccessionRegister("-"), "AccNo", o.Prefix + "6"));
        DataTable missing = dal.ShowMissingAccessions();
        // Numbers 4 and 5 are the gaps between 3 and 6.
        Assert.Equal(new[] { o.Prefix + "4", o.Prefix + "5" }, missing.Rows.Cast<DataRow>().Where(r => r["Prefix"].ToString() == o.Prefix).Select(r => r["AccNo"].ToString()));
        // Four accessions have never been issued, and a3 is the reference book.
        Eq(4, dal.ShowUnUsedBooks(o.DeptId).Rows.Count);
        Eq(o.Prefix + "3", One(dal.ShowReferenceBooks(o.DeptId, o.Cls.CourseId))["AccNo"]);
        Assert.True(Has(dal.ShowBooksByStatus('A'), "AccNo", a1));
        Eq(3, dal.GetLibraryGeneralReport().Tables.Count);
        Eq(4, I(Row(dal.GetLibraryGeneralReport(o.Cls.CourseId), "DepartmentName", "Department " + o.Sfx)["NoOfVolumes"]));
        Eq(sl, I(One(dal.ShowLibraryAccessories("CD", o.Cls.CourseId, o.DeptId))["SlNo"]));
        Assert.True(Has(dal.ShowMasterReport('A'), "Name", "Author " + o.Sfx));
        Assert.True(Has(dal.ShowMasterReport('P'), "Name", "Pub " + o.Sfx));
        Assert.True(dal.ShowMasterReport('S').Columns.Contains("NoOfBooks"));
        Eq(2, dal.ShowMasterTitles(o.DeptId).Rows.Count);
        Eq(3, dal.ShowAccNosByTitle(titleId).Rows.Count);
        string today = DateTime.Today.ToString("dd-MMM-yyyy");
        // All four were received today.
        Eq(4, dal.ShowReceivedBooks(o.DeptId, today, today).Rows.Count);
        Assert.True(Has(dal.GetNewArrivalBooks(DateTime.Today.AddDays(-1).ToString("dd-MMM-yyyy"), today), "SlNo", sl));

        // Both books are in the month's purchases, under one invoice of 4 volumes.
        Assert.True(Has(dal.GetPurchasesReport("01-Mar-2024", "31-Mar-2024"), "SlNo", sl));
        Assert.True(Has(dal.GetPurchasesReport("01-Mar-2024", "31-Mar-2024", true), "AccNo", a1));
        Eq(2, dal.GetPurchasesReport("01-Mar-2024", "31-Mar-2024", o.DeptId).Rows.Count);
        Eq(4, I(Row(dal.GetPurchasesReportByInvoice("01-Mar-2024", "31-Mar-2024"), "InvoiceNo", "INV" + o.Sfx)["NoOfVolumes"]));
        Assert.True(I(Row(dal.ShowYearwiseData(2024, 2024, "YW"), "PurchaseYear", 2024)["NoOfVolumes"]) >= 4);
        Eq(4, I(Row(dal.ShowDepartmentwisewiseData(), "DepartmentName", "Department " + o.Sfx)["NoOfVolumes"]));
        Assert.True(I(Row(dal.ShowYearwiseData_BarChart(0, 0, "YW"), "Label", 2024)["Value"]) >= 4);
        Eq(4, I(Row(dal.ShowDepartmentwisewiseData_BarChart(), "Label", "Department " + o.Sfx)["Value"]));
        // The new student has never used the library.
        Assert.True(Has(dal.ShowLibraryNonUsers().Tables[0], "StudentId", s));

        // The title search counts 3 copies, and 'K' finds the title by author name.
        Eq(3, I(Row(dal.OPACSearch('T', t), "TitleId", titleId)["NoOfCopies"]));
        Assert.True(Has(dal.OPACSearch('K', "Author " + o.Sfx), "TitleId", titleId));
        // By title id there are three copies, with a1 Available; the three-argument form returns
        // the title and its copies.
        Eq(3, dal.OPACSearch(titleId, "").Rows.Count);
        Eq("Available", dal.OPACSearch(titleId, a1).Rows[0]["Availability"]);
        DataSet one = dal.OPACSearch(sl, titleId, "");
        Eq(t, one.Tables[0].Rows[0]["Title"]);
        Eq(3, one.Tables[1].Rows.Count);
    }
}
