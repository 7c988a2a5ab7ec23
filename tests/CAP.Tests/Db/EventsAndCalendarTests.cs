/*
 * Exercises CAPAdminDAL and General against the database for faculty and department events, the
 * academic calendar, holidays, rooms, periods and receipts, taking employees, a student and ids
 * from the shared fixture. xUnit builds a new instance for every test, so WebRequest.Begin runs
 * before each one. Each test saves rows through the DAL, reads them back and mostly deletes them
 * again; what stays carries the suffix or the fixture's department, branch or course, so the
 * fixture's Dispose or a finally block removes it.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Faculty conferences, workshops and visits; conferences, workshops and tours a department holds; calendar, holidays, rooms, periods, receipts.</summary>
    [Collection("DepartmentRecords")]
    public class EventsAndCalendarTests
    {
        readonly DepartmentRecordsEnv f;
        public EventsAndCalendarTests(DepartmentRecordsEnv f) { this.f = f; WebRequest.Begin(); }
        /// <summary>
        /// Two empty strings, passed for both string-array arguments of
        /// InsertUpdateFacultyConference.
        /// </summary>
        static readonly string[] NoFiles = { "", "" };

        [Fact]
        public void FacultyConferencesWorkshopsAndVisits()
        {
            var dal = new CAPAdminDAL();
            int e = f.Employee("Conference");
            // Serial 0 saves a new conference, and an empty string means success. Organization and
            // venue ids of 0 come with names, and the checks below find both names in the
            // organization and venue lists afterwards.
            Assert.Equal("", dal.InsertUpdateFacultyConference(0, e, "AI " + f.Sfx, "05-Jan-2024", "06-Jan-2024", 0, "IEEE " + f.Sfx, 0, "Hall " + f.Sfx, "Paper", 'N', NoFiles, NoFiles));
            DataRow r = dal.GetFacultyConferences(e).Rows.Cast<DataRow>().Single();
            Assert.Equal("IEEE " + f.Sfx, r["Organization"]);
            Assert.Equal("05-Jan-2024", r["FromDate"]);
            Assert.Single(TestDb.Rows(dal.GetVenues(), "VenueName", "Hall " + f.Sfx));
            // The same employee, title and dates again give a message containing Duplicate rather
            // than an exception.
            Assert.Contains("Duplicate", dal.InsertUpdateFacultyConference(0, e, "AI " + f.Sfx, "05-Jan-2024", "06-Jan-2024", 0, "", 0, "", "Paper", 'N', NoFiles, NoFiles));
            int org = Convert.ToInt32(TestDb.Rows(dal.GetOrganizations(), "OrganizationName", "IEEE " + f.Sfx)[0]["OrganizationId"]);
            // The workshop names its organization by the id found just above, and the listing
            // shows it by name.
            Assert.Equal("", dal.InsertUpdateFacultyWorkshop(0, e, "Cloud " + f.Sfx, "01-Feb-2024", "03-Feb-2024", org, "", 0, "", 'A', ""));
            Assert.Equal("IEEE " + f.Sfx, dal.GetFacultyWorkshops(e).Rows[0]["Organization"]);
            Assert.Equal("", dal.InsertUpdateFacultyResourceVisit(0, e, "Robotics " + f.Sfx, "Acme", "Pune", "10-Mar-2024", "", ""));
            int visit = Convert.ToInt32(dal.GetFacultyResourceVisits(e).Rows[0]["SerialNo"]);
            Assert.Single(TestDb.Rows(dal.GetResourceSpecializations(), "Specialization", "Robotics " + f.Sfx));
            // A nonzero serial updates the visit in place: the place changes from Pune to Mumbai.
            Assert.Equal("", dal.InsertUpdateFacultyResourceVisit(visit, e, "Robotics " + f.Sfx, "Acme", "Mumbai", "10-Mar-2024", "", ""));
            Assert.Equal("Mumbai", dal.GetFacultyResourceVisits(e).Rows[0]["Place"]);
            Assert.Equal("", dal.DeleteFacultyResourceVisit(visit));
            Assert.Equal("", dal.DeleteFacultyWorkshop(Convert.ToInt32(dal.GetFacultyWorkshops(e).Rows[0]["SerialNo"])));
            Assert.Equal("", dal.DeleteFacultyConference(Convert.ToInt32(r["SerialNo"])));
            Assert.Empty(dal.GetFacultyConferences(e).Rows);
        }

        [Fact]
        public void DepartmentConferenceWithCommitteesAndPapers()
        {
            var dal = new CAPAdminDAL();
            int e = f.Employee("Convener"), s = f.Student("K1");
            // Values fill the listed columns row after row, so papers below holds two rows of five
            // values; the staff and student rows share committee number 1 with the committee row.
            var com = TestDb.Tbl("serialno:i,comitteno:i,comittename", 0, 1, "Organizing");
            var staff = TestDb.Tbl("serialno:i,comitteno:i,staffid:i,designation", 0, 1, e, "Convener");
            var stud = TestDb.Tbl("serialno:i,comitteno:i,studentid:i,designation", 0, 1, s, "Member");
            var papers = TestDb.Tbl("serialno:i,paperno:i,title,presentedby,institution", 0, 1, "Paper one", "X", "Y", 0, 2, "Paper two", "Z", "W");
            Assert.Equal("", dal.InsertUpdateInHouseConference(0, f.Cls.DepartmentId, "Conf " + f.Sfx, "Theme", "Learn", "01-Mar-2024", "02-Mar-2024", "Went well", com, staff, stud, 50, 2, "", papers));
            int serial = Convert.ToInt32(dal.GetInHouseConferences(f.Cls.DepartmentId).Rows[0]["SerialNo"]);
            DataSet ds = dal.GetInHouseConferenceDetails(serial);
            // The details come as five tables: one row in each of the first four and the two
            // papers in the last, with table 2 holding the staff and table 4 the papers.
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, ds.Tables.Cast<DataTable>().Select(t => t.Rows.Count).ToArray());
            Assert.Equal("Convener", ds.Tables[2].Rows[0]["Designation"]);
            // Only paper number 2 of this conference is deleted, so one paper remains.
            Assert.Equal("", dal.DeleteInHouseConferencePaper(serial, 2));
            Assert.Single(dal.GetInHouseConferenceDetails(serial).Tables[4].Rows);
            Assert.NotEmpty(dal.GetComitteDesignations().Rows);
            Assert.Equal("", dal.DeleteInHouseConference(serial));
            Assert.Empty(dal.GetInHouseConferences(f.Cls.DepartmentId).Rows);
        }

        [Fact]
        public void DepartmentWorkshopsAndIndustrialTours()
        {
            var dal = new CAPAdminDAL();
            int e = f.Employee("Organizer"), s = f.Student("W1");
            var com = TestDb.Tbl("serialno:i,comitteno:i,comittename", 0, 1, "Hospitality");
            Assert.Equal("", dal.InsertUpdateInHouseWorkshop(0, f.Cls.DepartmentId, "IoT " + f.Sfx, "Hands on", "04-Apr-2024", "05-Apr-2024", "Fine", com,
                TestDb.Tbl("serialno:i,comitteno:i,staffid:i,designation", 0, 1, e, "Member"), TestDb.Tbl("serialno:i,comitteno:i,studentid:i,designation", 0, 1, s, "Volunteer"), 40, ""));
            int serial = Convert.ToInt32(dal.GetInHouseWorkshops(f.Cls.DepartmentId).Rows[0]["SerialNo"]);
            Assert.Equal("Volunteer", dal.GetInHouseWorkshopDetails(serial).Tables[3].Rows[0]["Designation"]);
            Assert.Equal("", dal.DeleteInHouseWorkshop(serial));
            Assert.Equal("", dal.InsertUpdateIndustrailTour(0, f.Cls.DepartmentId, "Steel " + f.Sfx, "Vizag", f.Cls.Sem1, f.Cls.BranchId, "10-Oct-2024", 2, e));
            // Repeating the same tour gives a Duplicate message, so exactly one tour is listed
            // next.
            Assert.Contains("Duplicate", dal.InsertUpdateIndustrailTour(0, f.Cls.DepartmentId, "Steel " + f.Sfx, "Vizag", f.Cls.Sem1, f.Cls.BranchId, "10-Oct-2024", 2, e));
            DataRow t = dal.GetIndustrailTours(f.Cls.DepartmentId).Rows.Cast<DataRow>().Single();
            // OrganizerName shows the employee's name, which Employee saved with the suffix
            // appended.
            Assert.Equal("Organizer " + f.Sfx, t["OrganizerName"]);
            Assert.Equal("", dal.DeleteIndustrailTour(Convert.ToInt32(t["SerialNo"])));
            Assert.Single(dal.GetBranchesByDepartment(f.Cls.DepartmentId).Tables[0].Rows);
        }

        [Fact]
        public void AcademicCalendarAndHolidays()
        {
            var dal = new CAPAdminDAL();
            f.Student("H1");
            var cal = TestDb.Tbl("SemesterId:i,StartDate,EndDate,InstructionDescription,AcademicYear:i", f.Cls.Sem1, "01-Aug-2024", "30-Nov-2024", "Instruction " + f.Sfx, 2024);
            Assert.Equal("", dal.InsertAcademicCalendar(cal, f.Cls.Sem1.ToString()));
            Assert.Single(dal.GetAcademicCalender(f.Cls.CourseId, f.Cls.Sem1).Tables[1].Rows);
            string err;
            Assert.Single(dal.GetAcademicCalenderReport(f.Cls.CourseId, 2024, out err).Rows);
            // H1 plus the suffix is the roll Student passed on when admitting the student above;
            // the page for it shows the saved date and description.
            string html = new General().ShowStudentAcadamicCalender("H1" + f.Sfx);
            Assert.Contains("01-Aug-2024", html);
            Assert.Contains("Instruction " + f.Sfx, html);
            Assert.Equal("", dal.DeleteAcademicCalender(f.Cls.Sem1));
            // Once the calendar is deleted, the same page shows the No acadamic calender message
            // instead.
            Assert.Contains("No acadamic calender", new General().ShowStudentAcadamicCalender("H1" + f.Sfx));

            // The day is one of 01 to 09 January 2071: a suffix of 1234 gives 1234 % 9 + 1 = 2, so
            // 02-Jan-2071. int.Parse throws unless the suffix is all digits.
            string name = "Fest " + f.Sfx, day = "0" + (int.Parse(f.Sfx) % 9 + 1) + "-Jan-2071";
            Assert.Equal("", dal.InsertUpdateHoliDay('I', 0, name, day, 3));
            // The finally below removes every holiday whose name starts with Fest and the suffix,
            // a second one too if it got saved, even when an assertion fails.
            try
            {
                // A second holiday on the same day is refused with TestDb.Dup even under a
                // different name.
                Assert.Equal(TestDb.Dup, dal.InsertUpdateHoliDay('I', 0, name + "2", day, 1));
                // Counting from the day after to month end finds 2, which matches the 3 passed
                // above taken as the holiday's number of days: the day itself and the two after
                // it.
                Assert.Equal(2, dal.GetNoOfHolidays(DateTime.Parse(day).AddDays(1).ToString("dd-MMM-yyyy"), "31-Jan-2071"));
                int id = Convert.ToInt32(TestDb.Rows(dal.GetHolidaysList(), "HolidayName", name)[0]["HolidayId"]);
                Assert.Single(TestDb.Rows(dal.GetHolidaysList(day, day), "HolidayId", id));
                Assert.Equal("", dal.DeleteHoliDay(id));
            }
            finally { TestDb.Exec("delete from tblHolidays where HolidayName like @p0", "Fest " + f.Sfx + "%"); }
        }

        [Fact]
        public void ClassRoomsAndPeriods()
        {
            var dal = new CAPAdminDAL();
            string room = "R" + f.Sfx;
            Assert.Equal("", dal.InsertUpdateClassRoom(0, room, f.Cls.CourseId, f.Cls.Year1, 'L', "L1", 30, 5, 6, f.Cls.BranchId, "", 1));
            // The finally block removes the timetable rows, periods and room this test makes,
            // whichever assertion fails first.
            try
            {
                Assert.Equal(TestDb.Dup, dal.InsertUpdateClassRoom(0, room, f.Cls.CourseId, f.Cls.Year1, 'L', "L1", 30, 5, 6, f.Cls.BranchId, "", 1));
                int sno = Convert.ToInt32(TestDb.Rows(dal.GetClassRooms('L'), "RoomNo", room)[0]["SNo"]);
                Assert.Single(TestDb.Rows(dal.GetLabRooms().Tables[0], "SNo", sno));
                // A timetable row naming the room for the fixture's course, branch and first
                // semester, section 1; the room cannot be deleted while this row stays.
                TestDb.Exec("insert into tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF, RoomNo) values (@p0,@p1,@p2,1,'2091-01-01',@p3)", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, room);
                string old;
                // Given the first year id followed by 0, the check reports no error and hands back
                // that year id alone in old.
                Assert.Equal("", dal.CheckingBeforePeriodsUpdate(f.Cls.Year1 + ",0", out old));
                Assert.Equal(f.Cls.Year1.ToString(), old);
                // a room a timetable names is not removed
                Assert.Equal(TestDb.InUse, dal.DeleteClassRoom(sno, room));
                // Removing the timetable row frees the room, so the second delete succeeds.
                TestDb.Exec("delete from tblTimeTable where BranchId=@p0", f.Cls.BranchId);
                Assert.Equal("", dal.DeleteClassRoom(sno, room));

                // Two back-to-back 50-minute periods for the first year and the fixture's branch,
                // both with id 0.
                var p = TestDb.Tbl("PeriodID:i,YearId:i,BranchId:i,PeriodNo:i,StartTime,EndTime", 0, f.Cls.Year1, f.Cls.BranchId, 1, "09:00", "09:50", 0, f.Cls.Year1, f.Cls.BranchId, 2, "09:50", "10:40");
                Assert.Equal("", dal.InsertPeriods(f.Cls.CourseId, f.Cls.Year1.ToString(), p, 2, f.Cls.BranchId));
                // Saving the same periods a second time still leaves two of them, not four.
                Assert.Equal("", dal.InsertPeriods(f.Cls.CourseId, f.Cls.Year1.ToString(), p, 2, f.Cls.BranchId));
                Assert.Equal(2, dal.GetPeriodsByBranch(f.Cls.Year1, f.Cls.BranchId).Tables[0].Rows.Count);
                // Times come back in 12-hour form: the second period's 09:50 reads 09:50 AM.
                Assert.Equal("09:50 AM", dal.GetPeriodsAndSubjects(f.Cls.CourseId, f.Cls.Sem1, f.Cls.BranchId, 1).Tables[0].Rows[1]["StartTime"]);
                Assert.Equal(2, dal.GetPeriods(f.Cls.Year1).Tables[0].Rows.Count);
            }
            finally
            {
                TestDb.Exec("delete from tblTimeTable where BranchId=@p0", f.Cls.BranchId);
                TestDb.Exec("delete from tblPeriods where BranchId=@p0", f.Cls.BranchId);
                TestDb.Exec("delete from tblClassRooms where RoomNo=@p0", room);
            }
        }

        [Fact]
        public void ExamFeeReceiptAndEmployeeClassesShow()
        {
            int s = f.Student("E1");
            // Amount 650 and fine 100 under receipt number 900000 plus the suffix modulo 99999, so
            // between 900000 and 999998; the receipt is asked for below by the same expression.
            TestDb.Exec("insert into tblExamRegistrations (StudentId, RollNo, CourseId, BranchId, SemesterId, Amount, FineAmount, ReceiptNo, DOR) values (@p0,@p1,@p2,@p3,@p4,650,100,@p5,'2024-03-05')",
                s, "E1" + f.Sfx, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 900000 + int.Parse(f.Sfx) % 99999);
            string html = General.GenerateExamFeeReceipt(900000 + int.Parse(f.Sfx) % 99999, 'S');
            Assert.Contains("05-Mar-2024", html);
            Assert.Contains("- Regular", html);
            // 750.00 is the amount and the fine together, 650 + 100, shown with two decimals.
            Assert.Contains("750.00", html);
            Assert.Contains("Invalid receipt", General.GenerateExamFeeReceipt(-5, 'S'));

            int e = f.Employee("Teacher");
            // Before the employee has any assigned course, the output still lists the fixture's
            // branch.
            string all = new General().ShowEmployeeBranchAndYear(f.Cls.CourseId, "x", "", "", e).ToString();
            Assert.Contains("Branch " + f.Sfx, all);
            // The next serial is one more than the largest, or 1 on an empty table; the assignment
            // has no branch and names only the second semester.
            TestDb.Exec("insert into tblEmployeeAssignedCourses (SerialNo, EmployeeId, CourseId, BranchId, SemesterId) select ifnull(max(SerialNo),0)+1, @p0, @p1, null, @p2 from tblEmployeeAssignedCourses",
                e, f.Cls.CourseId, f.Cls.Sem2);
            string mine = new General().ShowEmployeeBranchAndYear(f.Cls.CourseId, "x", "", "", e).ToString().Split('~')[1]; // the semesters' list
            Assert.Contains("value='" + f.Cls.Sem2 + "'", mine);
            // With that assignment only the second semester is offered, not the first.
            Assert.DoesNotContain("value='" + f.Cls.Sem1 + "'", mine);
            Assert.Single(new CAPAdminDAL().GetUserCourses(e).Rows);
        }
    }
}
