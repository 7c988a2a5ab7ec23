/*
 * Drives the faculty-facing screens of CAPAdminDAL: assigning work to students, recording their
 * answers, remarks and marks, seat types and specializations, fees by batch, staff look-ups, a
 * faculty member's timetabled classes and a day's absentees. The FacultyWork collection fixture
 * supplies employees, subjects and students whose roll numbers are a label plus its suffix (for
 * example "AS1" + Sfx). Each test creates the rows it needs through that fixture and does not
 * depend on another test. Writes are judged by the string they return: empty for success, or a
 * message containing "Duplicate" or "Can't be deleted".
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Assignments a faculty gives to students, their answers and marks; seat types, specializations, a batch's fees, a faculty's classes.</summary>
    [Collection("FacultyWork")]
    public class StudentWorkTests
    {
        readonly FacultyWorkEnv f;
        /// <summary>
        /// xUnit builds a new instance for each fact, so the web request context is begun again
        /// before every test.
        /// </summary>
        public StudentWorkTests(FacultyWorkEnv f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void AssignmentsAreGivenAnsweredMarkedAndRemoved()
        {
            var dal = new CAPAdminDAL();
            int fac = f.Employee("Teacher"), sub = f.Subject("AS1", f.Cls.Sem1), s1 = f.Student("AS1"), s2 = f.Student("AS2");
            // This faculty-assignment row links the faculty member to the course, branch, first
            // semester, section 1 and subject, and every look-up until the assignment is saved
            // depends on it.
            TestDb.Exec("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0,@p1,1,@p2,@p3)", sub, fac, f.Cls.BranchId, f.Cls.Sem1);
            Assert.Single(TestDb.Rows(dal.GetEmployeeCourses(fac), "CourseId", f.Cls.CourseId));
            DataSet bss = dal.fillBranchSemesterSections(f.Cls.CourseId, fac);
            Assert.Equal(f.Cls.BranchId, Convert.ToInt32(bss.Tables[0].Rows[0]["BranchId"]));
            Assert.Equal(f.Cls.Sem1, Convert.ToInt32(bss.Tables[1].Rows[0]["SemesterId"]));
            Assert.Single(dal.getSections(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1).Rows);
            // Table 0 holds the students of section 1, and table 1 holds the subjects this faculty
            // member teaches there.
            DataSet cls = dal.getStudents(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, fac);
            Assert.Single(TestDb.Rows(cls.Tables[0], "StudentId", s2));
            Assert.Single(TestDb.Rows(cls.Tables[1], "SubjectId", sub));
            Assert.Single(TestDb.Rows(dal.getStudentsDetails(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1), "StudentId", s1));
            Assert.Single(TestDb.Rows(dal.showSubjects(s1), "SubjectId", sub));

            // The test picks the assignment number itself, as the current maximum plus one.
            int an = Convert.ToInt32(dal.getMaxStudentsAssignmentNumber().Rows[0][0]) + 1;
            // Students are passed as a comma-separated id list; the empty result means both detail
            // rows were saved.
            Assert.Equal("", dal.saveStudentsAssignments(an, "q.pdf", s1 + "," + s2, "Solve unit 1", fac, sub, "20-Jan-2031"));
            // Reusing the number is reported as a Duplicate message rather than thrown.
            Assert.Contains("Duplicate", dal.saveStudentsAssignments(an, "", s1.ToString(), "Again", fac, sub, "20-Jan-2031"));
            Assert.Equal("20-Jan-2031", dal.showAssignmentDetails(an).Rows[0]["DueDate"]);
            Assert.Single(TestDb.Rows(dal.getStudentsAssignments(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, sub, fac).Tables[0], "ANumber", an));
            Assert.Single(TestDb.Rows(dal.showAssignmentsForStudent("AS1" + f.Sfx), "ANumber", an));

            // The next response number is used exactly as returned, with no +1.
            int rn = Convert.ToInt32(dal.getNextResponseNumber().Rows[0][0]);
            Assert.Equal("", dal.saveStudentsResponses(an, "AS1" + f.Sfx, rn, "a.pdf", "My answer"));
            // Flag 1 lists those who responded (only the first student) and flag 2 those who have
            // not (the second). Flag 0, used below, lists everyone assigned.
            Assert.Single(dal.showAssignedStudents(an, 1).Rows);
            Assert.Equal(s2, Convert.ToInt32(dal.showAssignedStudents(an, 2).Rows[0]["StudentId"]));
            Assert.Equal("My answer", dal.showStudentAssignments(fac, s1).Tables[1].Rows[0]["Notes"]);
            // Student ids and marks are comma lists and remarks are a '~' list, all paired by
            // position. The first student gets "Good, neat" and 9, the second "Late" and 4, and
            // the tilde is what lets a remark hold a comma.
            Assert.Equal("", dal.SaveAssignmentRemarks(an, s1 + "," + s2, "Good, neat~Late", "9,4", "", ""));
            DataTable all = dal.showAssignedStudents(an, 0);
            Assert.Equal("Good, neat", TestDb.Rows(all, "StudentId", s1)[0]["Remarks"]);
            Assert.Equal(4, Convert.ToInt32(TestDb.Rows(all, "StudentId", s2)[0]["Marks"]));
            // In this call the remark and mark come in the last two arguments instead, while the
            // earlier two are empty. The second student's report then shows "Resubmit".
            Assert.Equal("", dal.SaveAssignmentRemarks(an, s2.ToString(), "", "", "Resubmit", "5"));
            Assert.Equal("Resubmit", TestDb.Rows(dal.getStudentAssignmentsReport("AS2" + f.Sfx), "ANumber", an)[0]["Remarks"]);
            // Responses is a count, read as a long; it is 1 because the first student answered
            // once.
            Assert.Equal(1L, Convert.ToInt64(TestDb.Rows(dal.showSubjectAssignments(s1, sub), "ANumber", an)[0]["Responses"]));

            // Deleting is refused while a response references the assignment. After the response
            // row is removed, the delete succeeds and the details are gone.
            Assert.Contains("Can't be deleted", dal.deleteStudentsAssigments(an.ToString()));
            TestDb.Exec("delete from tblStudentAssignmentResponses where ANumber=@p0", an);
            Assert.Equal("", dal.deleteStudentsAssigments(an.ToString()));
            Assert.Empty(dal.showAssignmentDetails(an).Rows);
        }

        [Fact]
        public void SeatTypesAndSpecializationsAreKept()
        {
            var dal = new CAPAdminDAL();
            Assert.Equal("", dal.insertSeatType("Spot " + f.Sfx, "SP"));
            // The seat type name must be unique, so a second insert reports Duplicate.
            Assert.Contains("Duplicate", dal.insertSeatType("Spot " + f.Sfx, "SP"));
            int id = TestDb.Int("select SeatTypeId from tblSeatTypes where SeatType=@p0", "Spot " + f.Sfx);
            Assert.Equal("", dal.updateSeatType(id, "Spot round " + f.Sfx, "SR"));
            Assert.Equal("SR", TestDb.Rows(dal.GetSeatTypes(), "SeatTypeId", id)[0]["ShortName"]);
            int st = f.Student("ST1");
            TestDb.Exec("update tblStudents set SeatType=@p0 where StudentId=@p1", id, st);
            // A seat type still referenced by tblStudents.SeatType can't be deleted. Clearing that
            // reference lets the next delete succeed.
            Assert.Contains("Can't be deleted", dal.DeleteSeatType(id));
            TestDb.Exec("update tblStudents set SeatType=null where StudentId=@p0", st);
            Assert.Equal("", dal.DeleteSeatType(id));
            Assert.Empty(TestDb.Rows(dal.GetSeatTypes(), "SeatTypeId", id));

            // The mode character picks the action: 'I' inserts with serial 0, 'U' renames the row
            // with that serial number, and 'D' deletes it with an empty name.
            Assert.Equal("", dal.InsertUpdateSpecialization('I', 0, "VLSI " + f.Sfx));
            Assert.Contains("Duplicate", dal.InsertUpdateSpecialization('I', 0, "VLSI " + f.Sfx));
            int sn = Convert.ToInt32(TestDb.Rows(dal.GetSpecializations(), "Specialization", "VLSI " + f.Sfx)[0]["SerialNo"]);
            Assert.Equal("", dal.InsertUpdateSpecialization('U', sn, "Embedded " + f.Sfx));
            Assert.Single(TestDb.Rows(dal.GetSpecializations(), "Specialization", "Embedded " + f.Sfx));
            Assert.Equal("", dal.InsertUpdateSpecialization('D', sn, ""));
            Assert.Empty(TestDb.Rows(dal.GetSpecializations(), "SerialNo", sn));
        }

        [Fact]
        public void ABatchsFeesYearsDepartmentsAndStaffAreListed()
        {
            var dal = new CAPAdminDAL();
            int emp = f.Employee("Lister");
            TestDb.Exec("insert into tblRevenueHeads (RevenueName) values (@p0)", "Tuition " + f.Sfx);
            // A revenue head of its own lets the finally block remove exactly this test's fee rows
            // by RevenueId.
            int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", "Tuition " + f.Sfx);
            try
            {
                // Of the two fee rows, one is tied to the class's first year and batch 2031 and
                // the other to year 0 and another batch. Only the 50000 row is expected for batch
                // 2031.
                TestDb.Exec("insert into tblFeeTypes (CourseId, RevenueId, Amount, YearId, Batch) values (@p0,@p1,50000,@p2,2031), (@p0,@p1,1000,0,2030)", f.Cls.CourseId, rev, f.Cls.Year1);
                DataTable fees = dal.getFeeTypesByBatch(f.Cls.CourseId, 2031, 0, 0, 'A');
                Assert.Equal(new[] { 50000 }, fees.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Amount"])).ToArray());
                // A year id with no fee rows yields an empty table.
                Assert.Empty(dal.getFeeTypesByBatch(f.Cls.CourseId, 2031, f.Cls.Year1 + 1000, 0, 'A').Rows);
            }
            finally { TestDb.Exec("delete from tblFeeTypes where RevenueId=@p0", rev); TestDb.Exec("delete from tblRevenueHeads where RevenueId=@p0", rev); }
            Assert.Single(TestDb.Rows(dal.getCourseYears(f.Cls.CourseId), "YearId", f.Cls.Year1));
            Assert.Single(TestDb.Rows(dal.showDepartments(), "DepartmentId", f.Cls.DepartmentId));
            // Each of the five staff listings, including showAllStaff(-1), must hold the new
            // employee exactly once.
            foreach (DataTable t in new[] { dal.showAllStaff(f.Cls.DepartmentId), dal.showAllStaff(-1), dal.showDeptStaff(f.Cls.DepartmentId), dal.GetStaff(f.Cls.DepartmentId),
                dal.getEmployees(f.Cls.DepartmentId) })
                Assert.Single(TestDb.Rows(t, "EmployeeId", emp));
            // Only the Designation column's presence is checked, not its rows.
            Assert.True(dal.showDesignations(emp).Columns.Contains("Designation"));
        }

        [Fact]
        public void AFacultysClassesAndADaysAbsenteesAreFound()
        {
            var dal = new CAPAdminDAL();
            int fac = f.Employee("Timetabled"), sub = f.Subject("TT1", f.Cls.Sem1), st = f.Student("AB1");
            TestDb.Exec("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0,@p1,1,@p2,@p3)", sub, fac, f.Cls.BranchId, f.Cls.Sem1);
            TestDb.Exec("insert into tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF) values (@p0,@p1,@p2,1,'2030-01-01')", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1);
            int sel = TestDb.Int("select SelectionId from tblTimeTable where BranchId=@p0", f.Cls.BranchId);
            try
            {
                // Two periods, 2 and 6, on DayId 1 for the faculty's subject.
                TestDb.Exec("insert into tblTimeTableDetails (SelectionId, DayId, Period, SubjectId) values (@p0,1,2,@p1),(@p0,1,6,@p1)", sel, sub);
                // Over the two-day range, the two timetabled periods come back in period order,
                // both dated on the one day that matches DayId 1.
                DataTable classes = dal.getClasses(fac, "02-Jun-2031", "03-Jun-2031", "0", "0");
                Assert.Equal(new[] { "2", "6" }, classes.Rows.Cast<DataRow>().Select(r => r["Period"].ToString()).ToArray());
                Assert.Equal("02-Jun-2031", classes.Rows[0]["ClassDate"]);
                Assert.Single(dal.getClasses(fac, "02-Jun-2031", "", "Y", "0").Rows);
            }
            finally { TestDb.Exec("delete from tblTimeTable where SelectionId=@p0", sel); }

            // Creates the class's attendance table; its base name is then read from
            // tblClassTables, and "_Attendance" is appended to it.
            Assert.Equal("", new CAPAdminDAL().CreateAttendanceTables(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            string t = TestDb.Scalar("select TableName from tblClassTables where BranchId=@p0", f.Cls.BranchId).ToString();
            // One 'P' and one 'A' period gives AbsentPeriods of 1 for this student.
            TestDb.Exec("insert into " + t + "_Attendance (RollNo, DOAttendance, Period1, Period2) values (@p0, '2031-06-02', 'P', 'A')", "AB1" + f.Sfx);
            DataSet abs = dal.getDailyAbsentees(fac, "02-Jun-2031", f.Cls.CourseId);
            Assert.Equal(st, Convert.ToInt32(abs.Tables[0].Rows[0]["StudentId"]));
            Assert.Equal(1L, Convert.ToInt64(abs.Tables[0].Rows[0]["AbsentPeriods"]));
            // A date with no attendance row gives no absentees.
            Assert.Empty(dal.getDailyAbsentees(fac, "03-Jun-2031", f.Cls.CourseId).Tables[0].Rows);
        }
    }
}
