/*
 * Provides the database tests' assertion shortcuts, and a fixture that builds staff and library
 * data under one unique suffix and then deletes it. The fixture takes its suffix, course, branch
 * and department from a CourseBranch and adds a designation of its own. It records the id of every
 * employee and student it creates so that Dispose can find them. Dispose deletes child rows before
 * the rows they point to, and ends with the designation and then the CourseBranch. Tests call
 * Employee, Student and Book, then let a using declaration dispose the fixture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>The staff tests' short helpers.</summary>
    public abstract class TableAssertBase
    {
        /// <summary>
        /// These are error texts returned by the DAL. Tests check them either exactly or with
        /// Assert.StartsWith.
        /// </summary>
        protected const string Dup = "Data already existing", InUse = "Can't be deleted as it is using by other tables";
        /// <summary>
        /// A DAL call reports success by returning an empty string, so any message fails the test
        /// and appears in the assertion output.
        /// </summary>
        protected static void Ok(string err) => Assert.Equal("", err);
        protected static void Eq<T>(T expected, T actual) => Assert.Equal(expected, actual);
        protected static int I(object v) => Convert.ToInt32(v);
        protected static decimal D(object v) => Convert.ToDecimal(v);
        /// <summary>
        /// Both sides are compared as text, so an int id matches a column holding the same number
        /// whatever the column's type. Single throws unless exactly one row matches, which also
        /// catches duplicate rows.
        /// </summary>
        protected static DataRow Row(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Single(r => r[col].ToString() == val.ToString());
        /// <summary>
        /// Uses the same text comparison as Row but only asks whether any row matches, as used in
        /// checks that a row is gone.
        /// </summary>
        protected static bool Has(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Any(r => r[col].ToString() == val.ToString());
        protected static DataRow One(DataTable t) => t.Rows.Cast<DataRow>().Single();
        /// <summary>
        /// A column added by name alone is a string column, so values added later are stored as
        /// their text.
        /// </summary>
        protected static DataTable Tbl(params string[] cols)
        {
            var t = new DataTable();
            foreach (string c in cols) t.Columns.Add(c);
            return t;
        }
        /// <summary>
        /// Finds one row by a known value and reads its key as an int, for example the SerialNo of
        /// the transaction with a given Narration.
        /// </summary>
        protected static int Id(DataTable t, string col, object val, string idCol) => I(Row(t, col, val)[idCol]);
    }

    /// <summary>The staff tests' fixture: a course, branch and department (the shared ones), a designation, and employees and library books
    /// made with unique names; Dispose removes them with what tests hung on them.</summary>
    public class StaffAndBooks : IDisposable
    {
        /// <summary>
        /// Supplies the suffix, department, course, branch and semesters, and is disposed last in
        /// Dispose.
        /// </summary>
        public readonly CourseBranch Cls = new CourseBranch();
        public readonly string Sfx;
        public readonly int DesigId;
        /// <summary>
        /// The accession-number prefix is "Q" followed by Sfx without its first three characters,
        /// and Dispose finds the fixture's copies by it. Sfx must be at least three characters long
        /// or Substring throws.
        /// </summary>
        public readonly string Prefix;
        /// <summary>
        /// Ids of the employees and students made here, kept so Dispose can remove what hangs on
        /// them.
        /// </summary>
        readonly List<int> emps = new List<int>();
        readonly List<int> students = new List<int>();

        /// <summary>
        /// The designation is put in through the DAL and then read back by its unique name, because
        /// the insert call returns no id. Check turns a refused insert into an exception, so setup
        /// stops at the first failed step.
        /// </summary>
        public StaffAndBooks()
        {
            Sfx = Cls.Sfx;
            Prefix = "Q" + Sfx.Substring(3);
            Check(new CAPAdminDAL().InsertUpdateDesignation('I', 0, "Desig" + Sfx, 'T', 0, '0'));
            DesigId = TestDb.Int("select DesignationId from tblDesignations where Designation=@p0", "Desig" + Sfx);
        }

        public int DeptId => Cls.DepartmentId;

        /// <summary>
        /// A DAL method returns "" on success and a message otherwise; any message is raised as an
        /// exception.
        /// </summary>
        public static void Check(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        /// <summary>An employee of the fixture's department and designation, put in as the staff form does.</summary>
        public int Employee(string name, char type = 'T', int dept = -1)
        {
            int id;
            // A dept below zero (the default) means the fixture's department; any other value,
            // including 0, is passed on unchanged. The employee code comes from Code(name), so a
            // test can rebuild it from the name alone.
            Check(new CAPEmpDAL().InsertUpdateEmployee(0, type, name, "AB", DesigId, dept < 0 ? DeptId : dept, 'M', "12-Jan-1980", "01-Jun-2010",
                "Main Road", "", "", "9000000000", "x@y.in", out id, Code(name), "", "", "M", "", "", "", "", "", "", "", "", 0));
            // The id is recorded before returning, so Dispose drops the employee even if the test
            // fails later.
            emps.Add(id);
            return id;
        }

        /// <summary>
        /// Math.Abs is applied after % 1000000000, so its input lies within -999999999..999999999
        /// and cannot overflow. string.GetHashCode is stable only within one process, so the code
        /// has to be rebuilt through this method in the same run.
        /// </summary>
        public string Code(string name) => "E" + Math.Abs((name + Sfx).GetHashCode() % 1000000000);

        public int Student(string roll)
        {
            // The student is admitted to the CourseBranch class and recorded, so Dispose clears
            // the student's fines, extra issues, letters and dues.
            int id = Cls.Admit(roll, "Student " + roll);
            students.Add(id);
            return id;
        }

        /// <summary>A title with issue and reference copies numbered from 1 under the fixture's prefix; gives the book's SlNo.</summary>
        public int Book(string title, int issue, int reference, string category = "GN", int start = 1, string enclose = "")
        {
            int max;
            Check(new CAPEmpDAL().InsertUpdateBook(0, "005", title, issue, reference, "Author " + Sfx, "2nd", "1", 2020, "Pub " + Sfx, 0, "ISBN" + Sfx, "450",
                "R1", "S1", category, 'G', "", 0, 0, 0, out max, start, DeptId, "INV" + Sfx, "05-Mar-2024", "320", 0, "A4", 1, 0, Prefix, "BK", Cls.CourseId,
                enclose, 1, "INR", "005.13", "", "Author " + Sfx, false, DeptId.ToString(), 0, "Delhi"));
            // The first copy's accession number is Prefix followed by start (Prefix + "1" with the
            // default start), and the book's SlNo is read back by that number.
            return TestDb.Int("select SlNo from tblLibraryAccNumbers where AccNo=@p0", Prefix + start);
        }

        public void Dispose()
        {
            string pre = Prefix;
            // Rows that hang on the fixture's accession numbers go first. Renewals are reached
            // through their issues before those issues are deleted, and the accession numbers go
            // last.
            foreach (string sql in new[] {
                "delete from tblLibraryDeptIssueDetails where AccNo in (select AccNo from tblLibraryAccNumbers where Prefix=@p0)",
                "delete from tblLibraryRenewals where IssueId in (select IssueId from tblLibraryIssues where AccNo in (select AccNo from tblLibraryAccNumbers where Prefix=@p0))",
                "delete from tblLibraryReturns where AccNo in (select AccNo from tblLibraryAccNumbers where Prefix=@p0)",
                "delete from tblLostBooks where AccNo in (select AccNo from tblLibraryAccNumbers where Prefix=@p0)",
                "delete from tblLibraryIssues where AccNo in (select AccNo from tblLibraryAccNumbers where Prefix=@p0)",
                "delete from tblLibraryAccNumbers where Prefix=@p0" })
                TestDb.Exec(sql, pre);
            // Each statement uses only the parameters it names, and Exec receives all four so that
            // one argument list serves the whole loop. Books are matched by the fixture's invoice
            // number or by a title that contains the suffix.
            foreach (string sql in new[] {
                "delete from tblLibraryBooks where InvoiceNo=@p0 or TitleId in (select TitleId from tblLibraryBookTitles where Title like @p1)",
                "delete from tblLibraryDeptIssues where DepartmentId=@p2",
                "delete from tblLibraryBookTitles where Title like @p1",
                "delete from tblLibraryBookAuthor where AuthorName like @p1",
                "delete from tblLibraryProjects where CourseId=@p3" })
                TestDb.Exec(sql, "INV" + Sfx, "%" + Sfx + "%", DeptId, Cls.CourseId);
            // Purchase records go in the order receipt details, receipts, then orders, each found
            // through a PO number containing the suffix. The remaining rows are matched by the
            // suffix or by the fixture's department.
            foreach (string sql in new[] {
                "delete from tblLibraryReceiptDetails where ReceiptId in (select r.ReceiptId from tblLibraryReceipts r join tblLibraryPO p on p.POId=r.POId where p.PONumber like @p0)",
                "delete from tblLibraryReceipts where POId in (select POId from tblLibraryPO where PONumber like @p0)",
                "delete from tblLibraryPO where PONumber like @p0",
                "delete from tblLibraryRequisitions where DeptId=@p1",
                "delete from tblJournals where JournalId in (select TitleId from tblJournalTitles where Title like @p0)",
                "delete from tblJournalSubscriptions where TitleId in (select TitleId from tblJournalTitles where Title like @p0)",
                "delete from tblBackVolumes where TitleId in (select TitleId from tblJournalTitles where Title like @p0)",
                "delete from tblJournalTitles where Title like @p0",
                "delete from tblLibraryBookPublisher where PublisherName like @p0",
                "delete from tblBooksSuppliers where SupplierName like @p0",
                "delete from tblLibrarySubjects where SubjectName like @p0",
                "delete from tblLibraryBudgets where DeptId=@p1", "delete from tblLibraryExpenditure where DeptId=@p1",
                "delete from tblLibraryEquipment where EquipDesc like @p0" })
                TestDb.Exec(sql, "%" + Sfx + "%", DeptId);
            // Only the per-student rows are cleared here; this method does not delete the student
            // records themselves.
            foreach (int s in students)
                foreach (string sql in new[] { "delete from tblLibraryFinePayments where StudentId=@p0", "delete from tblExtraIssueBooks where StudentId=@p0 and StudentOrStaff='S'",
                    "delete from tblParentsCorrespondence where StudentId=@p0", "delete from tblFeesDues where StudentId=@p0" })
                    TestDb.Exec(sql, s);
            // Employees carry DesigId, so they are dropped before the rules, salary heads and
            // designation that use the same id.
            foreach (int e in emps) DropEmployee(e);
            TestDb.Exec("delete from tblLibraryRules where DesignationId=@p0 or CourseId=@p1", DesigId, Cls.CourseId);
            TestDb.Exec("delete from tblLeaveRules where DesigId=@p0", DesigId);
            TestDb.Exec("delete from tblSalaryHeads where DesignationId=@p0", DesigId);
            TestDb.Exec("delete from tblDesignations where DesignationId=@p0", DesigId);
            // The CourseBranch goes last, since the course, branch and department it made are what
            // the rows deleted above refer to.
            Cls.Dispose();
        }

        /// <summary>
        /// This is static so a test can drop any employee by id. Each listed table that keys on the
        /// employee is cleared, children first, and tblEmployees comes last.
        /// </summary>
        public static void DropEmployee(int id)
        {
            // Renewals are reached through the issues before those issues are deleted. Staff extra
            // issues share tblExtraIssueBooks with students: they hold the employee id in
            // StudentId and are told apart by StudentOrStaff='E'. Checkinout keys on USERID.
            foreach (string sql in new[] {
                "delete from tblSalaryDeductions where EmployeeId=@p0", "delete from tblOtherAllowanceDetails where EmployeeId=@p0", "delete from tblLoans where EmployeeId=@p0",
                "delete from tblEmployeeLeaves where EmployeeId=@p0", "delete from tblCompensationLeaves where EmployeeId=@p0",
                "delete from tblMessageRecipients where EmployeeId=@p0", "delete from tblMessages where EmployeeId=@p0",
                "delete from tblEmployeeAssignedCourses where EmployeeId=@p0", "delete from Checkinout where USERID=@p0",
                "delete from tblLibraryRenewals where IssueId in (select IssueId from tblLibraryIssues where EmployeeId=@p0)",
                "delete from tblLibraryReturns where EmployeeId=@p0", "delete from tblLostBooks where EmployeeId=@p0", "delete from tblLibraryIssues where EmployeeId=@p0",
                "delete from tblExtraIssueBooks where StudentId=@p0 and StudentOrStaff='E'", "delete from tblEmployees where EmployeeId=@p0" })
                TestDb.Exec(sql, id);
        }
    }
}
