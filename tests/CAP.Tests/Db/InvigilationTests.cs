/*
 * Covers invigilation designations, duties and their payment, and the seating of exam rooms, using
 * the FacultyWorkEnv fixture of the FacultyWork collection, whose helpers make suffixed subjects,
 * employees and students. Dates go into the DAL as dd/MM/yyyy or dd-MMM-yyyy strings and come back
 * as dd-MMM-yyyy. Duties are posted by employee code with one designation per code, and a
 * designation cannot be deleted while a duty uses it.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Invigilation designations and duties, and the seating plan of exam rooms.</summary>
    [Collection("FacultyWork")]
    public class InvigilationTests
    {
        readonly FacultyWorkEnv f;
        public InvigilationTests(FacultyWorkEnv f) { this.f = f; WebRequest.Begin(); }

        /// <summary>
        /// Inserts a designation in mode 'I' with id 0 and returns its id, looked up by the
        /// suffixed name; min is its MinimumAmount and unit its amount per duty.
        /// </summary>
        int Desig(string name, double min, double unit)
        {
            Assert.Equal("", new CAPAdminDAL().InsertUpdateInvDesignation('I', 0, name + f.Sfx, true, 'U', min, unit, true, false));
            return TestDb.Int("select DesigId from tblInvDesignations where Designation=@p0", name + f.Sfx);
        }

        [Fact]
        public void InvigilationDesignationsAreKeptAndOneInUseStays()
        {
            var dal = new CAPAdminDAL();
            int id = Desig("Chief", 100, 50);
            // A second insert of the same name is refused with a message containing "Duplicate",
            // in any letter case.
            Assert.Contains("Duplicate", dal.InsertUpdateInvDesignation('I', 0, "Chief" + f.Sfx, false, 'F', 0, 0, false, false), StringComparison.OrdinalIgnoreCase);
            // Mode 'U' with the id renames the designation and sets its minimum to 300.
            Assert.Equal("", dal.InsertUpdateInvDesignation('U', id, "Chief Supdt" + f.Sfx, true, 'F', 300, 0, false, true));
            DataRow r = dal.GetInvDesignations(id).Rows[0];
            Assert.Equal("Chief Supdt" + f.Sfx, r["Designation"]);
            Assert.Equal(300.0, Convert.ToDouble(r["MinimumAmount"]));
            // An id of 0 lists every designation, with this one listed once.
            Assert.Single(TestDb.Rows(dal.GetInvDesignations(0), "DesigId", id));
            int sub = f.Subject("INV1", f.Cls.Sem1), emp = f.Employee("Invig0");
            // Codes and designation ids are parallel arrays, one designation per employee code.
            Assert.Equal("", dal.postInvDuties("10/03/2031", sub, new[] { f.Code("Invig0") }, new[] { id }));
            // The posted duty keeps the designation from being deleted until the duty row is
            // removed.
            Assert.Contains("Can't be deleted", dal.DeleteInvDesignation(id));
            TestDb.Exec("delete from tblInvigilations where EmployeeId=@p0", emp);
            Assert.Equal("", dal.DeleteInvDesignation(id));
            Assert.Empty(dal.GetInvDesignations(id).Rows);
        }

        [Fact]
        public void DutiesArePostedListedPaidAndRemoved()
        {
            var dal = new CAPAdminDAL();
            int d = Desig("Invigilator", 200, 150), sub = f.Subject("INV2", f.Cls.Sem1), e1 = f.Employee("Invig1"), e2 = f.Employee("Invig2"), e3 = f.Employee("Invig3");
            // e1 works two days and e2 one day, both as designation d.
            Assert.Equal("", dal.postInvDuties("12/03/2031", sub, new[] { f.Code("Invig1"), f.Code("Invig2") }, new[] { d, d }));
            Assert.Equal("", dal.postInvDuties("13/03/2031", sub, new[] { f.Code("Invig1") }, new[] { d }));
            // The department's duties on that day are two rows, with dates formatted dd-MMM-yyyy.
            DataTable day = dal.GetInviligations(f.Cls.DepartmentId, "12/03/2031");
            Assert.Equal(2, day.Rows.Count);
            Assert.Equal("12-Mar-2031", day.Rows[0]["InvDate"]);
            // For that day and time window, e1 is on duty and so not free, while e3 has no duty
            // and is free; table 1 lists that day's two duties as d.
            DataSet free = dal.GetFreeStaff("12/03/2031", "10:00", "13:00", "", sub);
            Assert.Empty(TestDb.Rows(free.Tables[0], "EmployeeId", e1));
            Assert.Single(TestDb.Rows(free.Tables[0], "EmployeeId", e3));
            Assert.Equal(2, TestDb.Rows(free.Tables[1], "DesigId", d).Length);
            DataSet month = dal.getInvDuties(3, 2031);
            // e1's two duties at 150 each give 300; e2's single duty is 150, below the minimum of
            // 200, so 200 is paid.
            Assert.Equal(300.0, Convert.ToDouble(TestDb.Rows(month.Tables[1], "EmployeeId", e1)[0]["Amount"]));
            Assert.Equal(200.0, Convert.ToDouble(TestDb.Rows(month.Tables[1], "EmployeeId", e2)[0]["Amount"]));
            DataSet mine = dal.ShowInvDetails(0, e1, "01/03/2031", "31/03/2031");
            Assert.Equal(2, mine.Tables[0].Rows.Count);

            // A new duty for e3 with SerialNo 0, saved together with an update statement for e1's
            // rows.
            var dt = new DataTable();
            foreach (string c in new[] { "SerialNo", "InvDate", "SubjectId", "EmployeeId", "DesigId", "FromTime", "ToTime", "RoomNo" }) dt.Columns.Add(c);
            dt.Rows.Add(0, "2031-03-14", sub, e3, d, "10:00", "13:00", "R101");
            Assert.Equal("", dal.SaveInvigilations("update tblInvigilations set RoomNo='R9' where EmployeeId=" + e1, dt));
            int sn = TestDb.Int("select SerialNo from tblInvigilations where EmployeeId=@p0", e3);
            // The new row takes the highest serial, and both of e1's rows now have room R9.
            Assert.Equal(TestDb.Int("select max(SerialNo) from tblInvigilations"), sn);
            Assert.Equal(2, TestDb.Int("select count(*) from tblInvigilations where EmployeeId=@p0 and RoomNo='R9'", e1));
            // Saving the same duty again with serial 0 and no statement returns a non-empty
            // message.
            dt.Rows[0]["SerialNo"] = 0;
            Assert.NotEqual("", dal.SaveInvigilations("", dt));
            Assert.Equal("", dal.DeleteInvigilationDetails(sn));
            Assert.Equal(0, TestDb.Int("select count(*) from tblInvigilations where EmployeeId=@p0", e3));
        }

        [Fact]
        public void RoomsAreSeatedWithRangesOfRegisteredStudents()
        {
            var dal = new CAPAdminDAL();
            int sub = f.Subject("SP1", f.Cls.Sem1), s1 = f.Student("SP1"), s2 = f.Student("SP2");
            // An exam slot with ExamId 0 for the fixture's first semester, found again as the
            // branch's highest serial.
            TestDb.Exec("insert into tblExamSchedule (ExamId, ExamDate, FromTime, ToTime, BranchId, SemesterId) values (0, '2031-04-02', '10:00', '13:00', @p0, @p1)", f.Cls.BranchId, f.Cls.Sem1);
            int slot = TestDb.Int("select max(SerialNo) from tblExamSchedule where BranchId=@p0", f.Cls.BranchId);
            // With no column list, the values fill the table's two columns in order: slot, then
            // subject.
            TestDb.Exec("insert into tblExamScheduleDetails values (@p0, @p1)", slot, sub);
            TestDb.Exec("insert into tblExamRegistrations (CourseId, BranchId, SemesterId) values (@p0, @p1, @p2)", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1);
            int reg = TestDb.Int("select max(SlNo) from tblExamRegistrations where BranchId=@p0", f.Cls.BranchId);
            // Both rolls, suffixed like the fixture's students, are registered for the subject.
            foreach (string roll in new[] { "SP1", "SP2" }) TestDb.Exec("insert into tblExamRegistrationsDetails (SlNo, RollNo, SubjectId) values (@p0, @p1, @p2)", reg, roll + f.Sfx, sub);

            Assert.Single(TestDb.Rows(dal.GetCourseBranches(f.Cls.CourseId), "BranchId", f.Cls.BranchId));
            Assert.Equal("02-Apr-2031", TestDb.Rows(dal.GetExamsDetails(f.Cls.CourseId, f.Cls.BranchId), "SubjectId", sub)[0]["ExamDate"]);
            Assert.Single(TestDb.Rows(dal.ShowSubjects("02-Apr-2031", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, ""), "SubjectId", sub));
            Assert.Equal(2, dal.getRegistrations(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "", sub, "02/04/2031").Rows.Count);
            // The room name is R plus the first four characters of the suffix, and the range runs
            // from SP1 to SP2.
            Assert.Equal("", dal.insertSeatingPlan("02-Apr-2031", "R" + f.Sfx.Substring(0, 4), f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "", sub, 1, "SP1" + f.Sfx, "SP2" + f.Sfx));
            // Seating the same room and subject again is refused as a duplicate.
            Assert.Contains("Duplicate", dal.insertSeatingPlan("02-Apr-2031", "R" + f.Sfx.Substring(0, 4), f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "", sub, 1, "SP1" + f.Sfx, "SP1" + f.Sfx), StringComparison.OrdinalIgnoreCase);
            // Once seated, neither student is listed among the registrations any more.
            Assert.Empty(dal.getRegistrations(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "", sub, "02/04/2031").Rows);
            Assert.Single(dal.checkSeatingPlan("02-Apr-2031", "R" + f.Sfx.Substring(0, 4), "", sub).Rows);
            // The bench count is read as a long: two students for the room and time.
            Assert.Equal(2L, Convert.ToInt64(dal.getBenches("02-Apr-2031", "10:00", "R" + f.Sfx.Substring(0, 4)).Rows[0]["Students"]));
            DataSet plan = dal.showSeatingPlan("02-Apr-2031", "10:00", "R" + f.Sfx.Substring(0, 4));
            // Table 1 lists the rolls in order, SP1 then SP2.
            Assert.Equal(new[] { "SP1" + f.Sfx, "SP2" + f.Sfx }, plan.Tables[1].Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).ToArray());
            Assert.Equal("", dal.deleteSeatingPlanforSubject("02-Apr-2031", "R" + f.Sfx.Substring(0, 4), sub));
            Assert.Empty(dal.checkSeatingPlan("02-Apr-2031", "R" + f.Sfx.Substring(0, 4), "", sub).Rows);
        }
    }
}
