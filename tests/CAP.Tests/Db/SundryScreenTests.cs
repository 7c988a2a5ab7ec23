/*
 * Checks a broad set of CAPAdminDAL screens against the DepartmentRecords collection fixture:
 * absentees and dashboards, resource types, transfer certificates, syllabus coverage, sessional
 * assignments, exams held and check-ins, earlier years' marks, attendance, timetable and strength,
 * scholarship and management fees, and the SMS gateway login row. Local helpers add a subject to
 * the fixture's class and create its per-class attendance and marks tables. The table name they
 * return is what the raw inserts then target. Since the fixture is shared across the collection,
 * tests delete in finally blocks many of the rows they insert directly. The SMS test restores the
 * login values it read first.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Absentees and dashboards, resource types, transfer-certificate lists, syllabus coverage, sessional assignments, exams held,
    /// check-ins, earlier years' marks, attendance, timetable and strength, scholarship amounts, management fees, SMS gateway log-in.</summary>
    [Collection("DepartmentRecords")]
    public class SundryScreenTests
    {
        readonly DepartmentRecordsEnv f;
        public SundryScreenTests(DepartmentRecordsEnv f) { this.f = f; WebRequest.Begin(); }
        /// <summary>
        /// Returns the only row and throws if the table has none or several, so it also asserts the
        /// row count.
        /// </summary>
        static DataRow One(DataTable t) => t.Rows.Cast<DataRow>().Single();
        static void X(string sql, params object[] a) => TestDb.Exec(sql, a);
        static int I(object v) => Convert.ToInt32(v);

        /// <summary>
        /// Inserts a subject for the fixture's class with IntMaxMarks 30. The insert returns no id,
        /// so the id is found afterwards by code and branch.
        /// </summary>
        int Subject(string code, int sem, int units = 5)
        {
            X("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, NoOfUnits, IntMaxMarks) values (@p0,@p1,@p2,@p3,@p4,@p5,30)",
                code + f.Sfx, f.Cls.CourseId, f.Cls.BranchId, sem, "Subject " + code + f.Sfx, units);
            return TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0 and BranchId=@p1", code + f.Sfx, f.Cls.BranchId);
        }

        /// <summary>
        /// Creates both per-class tables for section 1 of the first semester and returns their base
        /// name from tblClassTables. The "_Attendance" and "_Marks" suffixes are appended to it.
        /// </summary>
        string ClassTable()
        {
            Assert.Equal("", new CAPAdminDAL().CreateAttendanceTables(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            Assert.Equal("", new CAPAdminDAL().CreateMarksTables(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            return TestDb.Scalar("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1 and SectionId=1", f.Cls.BranchId, f.Cls.Sem1).ToString();
        }

        [Fact]
        public void AbsenteesOfADayAndTheDashboards()
        {
            var dal = new CAPAdminDAL();
            int s = f.Student("D1"), e = f.Employee("Dash"), subj = Subject("DB", f.Cls.Sem1);
            string roll = "D1" + f.Sfx, t = ClassTable();
            // Two absent periods and one present, used for the thresholds below.
            X("insert into " + t + "_Attendance (RollNo, DOAttendance, Period1, Period2, Period3) values (@p0,'2024-03-11','A','A','P')", roll);
            X("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0,@p1,1,@p2,@p3)", subj, e, f.Cls.BranchId, f.Cls.Sem1);
            try
            {
                // The second argument is a minimum number of absent periods: the student, with 2,
                // appears for 2 but not for 3. Dates here use dd/MM/yyyy, and course 0 covers
                // every course.
                DataRow a = TestDb.Rows(dal.GetDayAbsentees_Cumulative("11/03/2024", 2, f.Cls.CourseId).Tables[0], "RollNo", roll).Single();
                Assert.Equal(2, I(a["AbsentPeriods"]));
                Assert.Empty(dal.GetDayAbsentees_Cumulative("11/03/2024", 3, f.Cls.CourseId).Tables[0].Rows);
                Assert.Single(TestDb.Rows(dal.GetDayAbsentees_Cumulative("11/03/2024", 1, 0).Tables[0], "RollNo", roll));
                // The same threshold rule applies here, with the date in dd-MMM-yyyy form.
                Assert.Equal(roll, One(dal.showAbsentStudents("11-Mar-2024", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2, 1))["RollNo"]);
                Assert.Empty(dal.showAbsentStudents("11-Mar-2024", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 3, 1).Rows);
                // Table 0 holds the subjects the employee teaches, and table 1 that day's
                // absentees from the classes taught. Another day gives an empty table 1.
                DataSet fd = dal.GetFacultyDashBoardData(e, "11/03/2024");
                Assert.Equal(subj, I(One(fd.Tables[0])["SubjectId"]));
                Assert.Equal(roll, One(fd.Tables[1])["RollNo"]);
                Assert.Empty(dal.GetFacultyDashBoardData(e, "12/03/2024").Tables[1].Rows);
                // Sets the employee's Status to 'P' before the HOD dashboard is queried.
                X("update tblEmployees set Status='P' where EmployeeId=@p0", e);
                DataSet hd = dal.GetHODDashBoardData(e, 0);
                // With department 0, Strength equals the number of roll-number rows in the branch.
                Assert.Equal(TestDb.Int("select count(*) from tblRollNumbers where BranchId=@p0", f.Cls.BranchId), I(One(hd.Tables[0])["Strength"]));
                Assert.Single(TestDb.Rows(hd.Tables[1], "EmployeeId", e));
                X("insert into tblLeaveRequests (EmployeeId, LeaveId, FromDate, ToDate, Reason, Status) values (@p0,0,'2024-03-20','2024-03-21','Fever','Pending')", e);
                // Table 2 lists this employee's leave request, with FromDate formatted as
                // dd-MMM-yyyy.
                Assert.Equal("20-Mar-2024", TestDb.Rows(dal.GetHODDashBoardData(e, f.Cls.DepartmentId).Tables[2], "EmployeeName", "Dash " + f.Sfx).Single()["FromDate"]);
            }
            finally
            {
                X("delete from tblLeaveRequests where EmployeeId=@p0", e);
                X("delete from tblFacultyAssignments where EmployeeId=@p0", e);
            }
        }

        [Fact]
        public void ResourceTypesAreKept()
        {
            var dal = new CAPAdminDAL();
            string n = "Res" + f.Sfx;
            // Id 0 inserts; repeating the same name returns the shared duplicate message.
            Assert.Equal("", dal.InsertUpdateResourceTypes(0, n));
            try
            {
                Assert.Equal(TestDb.Dup, dal.InsertUpdateResourceTypes(0, n));
                int id = I(TestDb.Rows(dal.BindResouces(), "ResourceType", n).Single()["ResourceTypeId"]);
                // A non-zero id renames the resource type, which is why the finally block deletes
                // by name prefix.
                Assert.Equal("", dal.InsertUpdateResourceTypes(id, n + "X"));
                Assert.Single(TestDb.Rows(dal.BindResouces(), "ResourceType", n + "X"));
                Assert.Equal("", dal.DeleteExistingResouce(id));
                Assert.Empty(TestDb.Rows(dal.BindResouces(), "ResourceTypeId", id));
            }
            finally { X("delete from tblResourceTypes where ResourceType like @p0", n + "%"); }
        }

        [Fact]
        public void TransferCertificatesTakenAndNot()
        {
            var dal = new CAPAdminDAL();
            // The certificate number is a fixed base plus the numeric suffix, so it is unique per
            // fixture. int.Parse throws if the suffix is not numeric.
            int s1 = f.Student("T1"), s2 = f.Student("T2"), tc = 800000000 + int.Parse(f.Sfx);
            // Only the first student gets a transfer certificate.
            X("insert into tblTCDetails (TCNo, StudentId, RollNo, TCDate, IssuedDate) values (@p0,@p1,@p2,'2024-04-01','2024-04-02')", tc, s1, "T1" + f.Sfx);
            try
            {
                // Flag 1 gives the students who took a certificate, here only T1, with IssuedDate
                // formatted. Flag 0 lists those who did not, which includes the second student.
                DataRow r = One(dal.GetStudentTakenNottakenList(2023, (short)f.Cls.CourseId, (short)f.Cls.BranchId, 1, 0).Tables[0]);
                Assert.Equal("T1" + f.Sfx, r["RollNo"]);
                Assert.Equal("02-Apr-2024", r["IssuedDate"]);
                Assert.Single(TestDb.Rows(dal.GetStudentTakenNottakenList(2023, (short)f.Cls.CourseId, 0, 0, 0).Tables[0], "StudentId", s2));
                // Even with course 0 and only a branch, the student who holds a certificate stays
                // out of the not-taken list.
                Assert.Empty(TestDb.Rows(dal.GetStudentTakenNottakenList(2023, 0, (short)f.Cls.BranchId, 0, 0).Tables[0], "StudentId", s1));
            }
            finally { X("delete from tblTCDetails where TCNo=@p0", tc); }
        }

        [Fact]
        public void SyllabusCoverageOfClassesAndFaculty()
        {
            var dal = new CAPAdminDAL();
            int s = f.Student("Y1"), e = f.Employee("Cover"), subj = Subject("SC", f.Cls.Sem1), c = f.Cls.CourseId, b = f.Cls.BranchId;
            // Each row's SerialNo is computed as max + 1 by an insert…select from the same table.
            // The two rows cover one period each on consecutive days, as units 1 and 2.
            foreach (string d in new[] { "'2024-03-11',2,1,'Intro'", "'2024-03-12',3,2,'Laws'" })
                X("insert into tblUnitsCovered (SerialNo, EmployeeId, SubjectId, SectionId, CoveredDate, Period, UnitNo, Topics) select ifnull(max(SerialNo),0)+1,@p0,@p1,1," + d + " from tblUnitsCovered", e, subj);
            X("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0,@p1,1,@p2,@p3)", subj, e, b, f.Cls.Sem1);
            try
            {
                // Over the month, PeriodsEngaged and UnitsCovered are both 2.
                DataRow r = One(dal.Getsyllabuscoverage(c, b, f.Cls.Sem1, 1, "01-Mar-2024", "31-Mar-2024").Tables[0]);
                Assert.Equal(2, I(r["PeriodsEngaged"]));
                Assert.Equal(2, I(r["UnitsCovered"]));
                // Semester -1 and section 0 widen the filter; starting on the second day leaves
                // one engaged period.
                Assert.Equal(1, I(One(dal.Getsyllabuscoverage(c, b, -1, 0, "12-Mar-2024", "31-Mar-2024").Tables[0])["PeriodsEngaged"]));
                int periods, strength;
                // The out values give the periods taught that day (1) and the section's student
                // count.
                DataSet day = dal.GetDayClassWork("11/03/2024", c, b, f.Cls.Sem1, 1, out periods, out strength);
                Assert.Equal("Intro", One(day.Tables[0])["Topics"]);
                Assert.Equal(1, periods);
                Assert.Equal(TestDb.Int("select count(*) from tblRollNumbers where BranchId=@p0 and SemesterId=@p1 and SectionId=1", b, f.Cls.Sem1), strength);

                string del = "delete from tblsyllabuscoveragedate where CourseId=" + c;
                // The DAL runs the passed delete and then saves the table. The mode character
                // chooses the target table: 'C' for syllabus coverage and 'A' for attendance
                // verification. The delete text is pointed at the second table by Replace.
                Assert.Equal("", dal.SaveSyllabusCoverageDate(del, TestDb.Tbl("CourseId:i,BranchId:i,SemesterId:i,SetDate", c, b, f.Cls.Sem1, "15-Mar-2024"), 'C'));
                Assert.Equal("15-Mar-2024", One(dal.GetSyllabusCoverageDate(c))["SetDate"]);
                Assert.Equal("", dal.SaveSyllabusCoverageDate(del.Replace("syllabuscoverage", "attendanceverify"), TestDb.Tbl("CourseId:i,BranchId:i,SemesterId:i,SetDate", c, b, f.Cls.Sem1, "16-Mar-2024"), 'A'));
                Assert.Equal("16-Mar-2024", One(dal.GetAttendanceVerifyDate(c))["SetDate"]);
                Assert.Equal("", dal.DeleteSyllabusCoverageDate(del));
                Assert.Empty(dal.GetSyllabusCoverageDate(c).Rows);

                bool hod;
                // Serial 0 inserts the faculty remarks with an empty HOD remark.
                Assert.Equal("", dal.SaveSyllabusCoverageFacultyRemarks(0, subj, e, 1, "15-Mar-2024", 10, 20, 18, 5, 2, 40, "On track", "", 0));
                // The out flag is false while the employee heads no department.
                r = One(dal.GetSyllabusCoverage(e, out hod));
                Assert.False(hod);
                Assert.Equal("15-Mar-2024", r["UpToDate"]);
                Assert.Equal("On track", r["FacultyRemarks"]);
                X("update tblDepartments set HeadOfEmployee=@p0 where DepartmentId=@p1", e, f.Cls.DepartmentId);
                // After the employee is made head of the department, saving under the same serial
                // records the HOD remark, and the flag turns true.
                Assert.Equal("", dal.SaveSyllabusCoverageFacultyRemarks(I(r["SerialNo"]), subj, e, 1, "15-Mar-2024", 10, 20, 18, 5, 2, 40, "On track", "Good", 0));
                Assert.Equal("Good", One(dal.GetSyllabusCoverage(e, out hod))["HODRemarks"]);
                Assert.True(hod);
            }
            finally
            {
                X("update tblDepartments set HeadOfEmployee=null where DepartmentId=@p0", f.Cls.DepartmentId);
                X("delete from tblSyllabusCoverage where SubjectId=@p0", subj);
                X("delete from tblUnitsCovered where SubjectId=@p0", subj);
                X("delete from tblFacultyAssignments where EmployeeId=@p0", e);
                X("delete from tblattendanceverifydate where CourseId=@p0", c);
            }
        }

        [Fact]
        public void SessionalAssignmentsMarksAndResponses()
        {
            var dal = new CAPAdminDAL();
            int s1 = f.Student("S1"), s2 = f.Student("S2"), e = f.Employee("Sessional"), subj = Subject("SA", f.Cls.Sem1);
            // Tbl takes a column list with optional type tags (":i" int, ":d" double) followed by
            // row values. The anumber values start at 0 and the marks and remarks as null.
            var st = TestDb.Tbl("anumber:i,studentid:i,marks:d,remarks", 0, s1, null, null, 0, s2, null, null);
            Assert.Equal("", dal.InsertUpdateSubjectSessionalAssignment(0, subj, e, 1, 1, "Essay " + f.Sfx, "20-Mar-2024", "", st));
            // The test reads the assignment number from the first row of the table it passed in,
            // so the insert must write the new number there.
            int an = I(st.Rows[0]["anumber"]);
            try
            {
                DataSet ds = dal.GetSubjectSessionalAssignments(subj, 1, 1);
                DataRow a = One(ds.Tables[0]);
                Assert.Equal("20-Mar-2024", a["DueDate"]);
                // NoOfStudents counts the two students in the passed table, and table 1 holds
                // their detail rows.
                Assert.Equal(2, I(a["NoOfStudents"]));
                Assert.Equal(2, ds.Tables[1].Rows.Cast<DataRow>().Count(x => I(x["StudentId"]) == s1 || I(x["StudentId"]) == s2));
                Assert.Empty(dal.GetSubjectSessionalAssignments(subj, 2, 1).Tables[0].Rows);
                // Marks are saved per student from the same table shape, now with values filled
                // in.
                Assert.Equal("", dal.SaveSubjectAssignmentMarks(an, TestDb.Tbl("anumber:i,studentid:i,marks:d,remarks", an, s1, 8.0, "Good", an, s2, 6.0, "")));
                Assert.Equal(8, I(TestDb.Rows(dal.GetSubjectAssignmentDetails(an), "StudentId", s1)[0]["Marks"]));
                // Updating with a one-student table leaves one detail row, so the update replaces
                // the student list rather than adding to it.
                Assert.Equal("", dal.InsertUpdateSubjectSessionalAssignment(an, subj, e, 1, 1, "Essay two", "22-Mar-2024", "", TestDb.Tbl("anumber:i,studentid:i,marks:d,remarks", an, s1, null, null)));
                Assert.Equal("Essay two", One(dal.GetSubjectSessionalAssignments(subj, 1, 1).Tables[0])["Assignment"]);
                Assert.Single(dal.GetSubjectAssignmentDetails(an).Rows);

                string t = ClassTable(), table, err;
                X("insert into " + t + "_Marks (RollNo, ExamId, SubjectId, Marks) values (@p0,1,@p1,24)", "S1" + f.Sfx, subj);
                // The out table is the class-table name the marks were read from. A student with
                // no marks row still appears, with Marks as DBNull.
                ds = dal.GetSessionalMarks(subj, 1, 1, out table, out err);
                Assert.Equal(t, table);
                Assert.Equal(24, I(TestDb.Rows(ds.Tables[0], "StudentId", s1)[0]["Marks"]));
                Assert.Equal(DBNull.Value, TestDb.Rows(ds.Tables[0], "StudentId", s2).Single()["Marks"]);

                // a student answers an assignment given to him
                int pa = 900000 + int.Parse(f.Sfx) % 99999;
                // A separate plain assignment, given only to the first student, for the response
                // checks.
                X("insert into tblStudentAssignments (ANumber, Assignment, EmployeeId, SubjectId) values (@p0,'Read',@p1,@p2)", pa, e, subj);
                X("insert into tblStudentAssignmentDetails (ANumber, StudentId) values (@p0,@p1)", pa, s1);
                // An empty attachment name is accepted when saving the response.
                Assert.Equal("", dal.SaveStudentsResponse(pa, "S1" + f.Sfx, "", "Done"));
                int rn = TestDb.Int("select RNumber from tblStudentAssignmentResponses where ANumber=@p0", pa);
                Assert.Equal("Done", TestDb.Scalar("select Notes from tblStudentAssignmentResponses where RNumber=@p0", rn));
                // 'R' looks up attachments by response number and 'A' by assignment number; the
                // latter names the file "Assig_" plus the number.
                Assert.Single(dal.getStudentsAssigmentsAttachments(rn, "R").Rows);
                Assert.Equal("Assig_" + an, One(dal.getStudentsAssigmentsAttachments(an, "A"))["FileName"]);
                // The second student was not given this assignment, so a non-empty message comes
                // back.
                Assert.NotEqual("", dal.SaveStudentsResponse(pa, "S2" + f.Sfx, "", "Not given"));

                // Deleting the sessional assignment removes both its header and its detail rows.
                Assert.Equal("", dal.DeleteSubjectAssignment(an));
                Assert.Empty(dal.GetSubjectSessionalAssignments(subj, 1, 1).Tables[0].Rows);
                Assert.Empty(dal.GetSubjectAssignmentDetails(an).Rows);
            }
            finally
            {
                X("delete from tblStudentAssignmentResponses where StudentId in (@p0,@p1)", s1, s2);
                X("delete from tblStudentAssignmentDetails where StudentId in (@p0,@p1)", s1, s2);
                X("delete from tblStudentAssignments where SubjectId=@p0", subj);
                X("delete from tblSubjectInternalAssignments where SubjectId=@p0", subj);
            }
        }

        [Fact]
        public void ExamsHeldAndStudentsCheckIns()
        {
            var dal = new CAPAdminDAL();
            // Gives a year between 2070 and 2098 per suffix; for example, suffix 123 gives 123 %
            // 29 = 7, so 2077.
            int c = f.Cls.CourseId, yr = 2070 + int.Parse(f.Sfx) % 29;
            string mt = "tblExtMarks_p8" + f.Sfx;
            // Records that exam type 'R' for this batch and semester was held in month 11 of that
            // year; saving it again returns the duplicate message.
            Assert.Equal("", dal.SaveExamHeldMonthYear(c, 2023, f.Cls.Sem1, 'R', 11, yr));
            try
            {
                Assert.Equal(TestDb.Dup, dal.SaveExamHeldMonthYear(c, 2023, f.Cls.Sem1, 'R', 11, yr));
                DataRow r = TestDb.Rows(dal.GetExamHeldCoursesByMonthYear(11, yr), "CourseId", c).Single();
                Assert.Equal(2023, I(r["Batch"]));
                Assert.Empty(TestDb.Rows(dal.GetExamHeldCoursesByMonthYear(12, yr), "CourseId", c));
                // A throwaway marks table, registered in tblMarksTables under the class's course,
                // branch and batch, is where DeleteExternalMarks looks for marks.
                X("create table " + mt + " (StudentId INT, SemesterId INT, SubjectId INT, Marks DOUBLE, HeldMonth INT, HeldYear INT)");
                X("insert into tblMarksTables (TableName, CourseId, BranchId, Batch) values (@p0,@p1,@p2,2023)", mt, c, f.Cls.BranchId);
                // One marks row is for month 11 and one for month 5.
                X("insert into " + mt + " values (1,@p0,1,40,11,@p1),(1,@p0,2,50,5,@p1)", f.Cls.Sem1, yr);
                // Deleting the month-11 exam removes its held entry and its marks, while the
                // month-5 row survives.
                Assert.Equal("", dal.DeleteExternalMarks(c, f.Cls.BranchId, f.Cls.Sem1, 2023, 11, yr, 1, 'R'));
                Assert.Empty(TestDb.Rows(dal.GetExamHeldCoursesByMonthYear(11, yr), "CourseId", c));
                Assert.Equal(5, TestDb.Int("select HeldMonth from " + mt));
            }
            finally
            {
                X("delete from tblExamHeldDetails where CourseId=@p0", c);
                X("delete from tblMarksTables where TableName=@p0", mt);
                X("drop table if exists " + mt);
            }

            int s = f.Student("K2"), bio = 700000000 + int.Parse(f.Sfx);
            X("insert into tblStudentBioId (StudentId, BioId) values (@p0,@p1)", s, bio.ToString());
            // Three punches: in and out on one day, and an in two days later.
            X("insert into Checkinout (USERID, CHECKTIME, CHECKTYPE) values (@p0,'2024-03-11 09:05','I'),(@p0,'2024-03-11 16:30','O'),(@p0,'2024-03-13 09:00','I')", bio);
            try
            {
                // Check times come back as hh:mm tt, so 16:30 shows as 04:30 PM.
                DataTable t = dal.GetStudentsCheckins(c, f.Cls.BranchId, f.Cls.Sem1, 1, "11-Mar-2024", "11-Mar-2024").Tables[0];
                Assert.Equal(new[] { "09:05 AM", "04:30 PM" }, t.Rows.Cast<DataRow>().Select(x => x["CheckTime"].ToString()).ToArray());
                // Branch 0, semester -1 and section 0 widen the filter, and the three-day range
                // takes in all three punches.
                Assert.Equal(3, dal.GetStudentsCheckins(c, 0, -1, 0, "11-Mar-2024", "13-Mar-2024").Tables[0].Rows.Count);
            }
            finally
            {
                X("delete from Checkinout where USERID=@p0", bio);
                X("delete from tblStudentBioId where StudentId=@p0", s);
            }
        }

        [Fact]
        public void EarlierYearsMarksAttendanceTimeTableAndStrength()
        {
            var dal = new CAPAdminDAL();
            int c = f.Cls.CourseId, b = f.Cls.BranchId, s = f.Student("P1"), subj = Subject("PM", f.Cls.Sem1);
            Assert.Contains("2023",
                dal.GetBatchAndSemestersByAcademicYear(c, 2023, b).Rows.Cast<DataRow>().Where(r => I(r["SemesterId"]) == f.Cls.Sem1).Select(r => r["Batch"].ToString()));
            // A roll number not in the class is named in the returned message. Only when every row
            // matches does the import return an empty string.
            Assert.Contains("Z" + f.Sfx, dal.ImportPreviousInternalMarks(c, b, f.Cls.Sem1, 1, TestDb.Tbl("RollNo,SubjectCode,Marks", "P1" + f.Sfx, "PM" + f.Sfx, "25", "Z" + f.Sfx, "PM" + f.Sfx, "20")));
            Assert.Equal("", dal.ImportPreviousInternalMarks(c, b, f.Cls.Sem1, 1, TestDb.Tbl("RollNo,SubjectCode,Marks", "P1" + f.Sfx, "PM" + f.Sfx, "25")));
            // Table 0 lists subjects, table 1 students and table 2 the imported marks.
            DataSet m = dal.GetPreviousInternalMarks(c, b, 2023, f.Cls.Sem1, -1, 0);
            Assert.Single(TestDb.Rows(m.Tables[0], "SubjectId", subj));
            Assert.Single(TestDb.Rows(m.Tables[1], "StudentId", s));
            Assert.Equal(25, I(One(m.Tables[2])["Marks"]));

            X("insert into tblCumulativeAttendance (CourseId, BranchId, SemesterId, SectionId, MonthNo, YearNo) values (@p0,@p1,@p2,1,3,2024)", c, b, f.Cls.Sem1);
            int ser = TestDb.Int("select max(SerialNo) from tblCumulativeAttendance where BranchId=@p0", b);
            // The subject held 20 classes and the student attended 15: 15 / 20 = 75 %.
            X("insert into tblAttendanceHeld values (@p0,@p1,20)", ser, subj);
            X("insert into tblAttendanceAttended values (@p0,@p1,@p2,15)", ser, "P1" + f.Sfx, subj);
            // Starts at 0, so the finally block deletes nothing if the timetable is never created.
            int tt = 0;
            try
            {
                string err;
                DataRow a = TestDb.Rows(dal.GetBatchPastAttendance(c, b, f.Cls.Sem1, 2023, out err), "StudentId", s).Single();
                Assert.Equal("", err);
                Assert.Equal(75.0, Convert.ToDouble(a["Percentage"]));

                X("insert into tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF) values (@p0,@p1,@p2,1,'2023-08-01')", c, b, f.Cls.Sem1);
                tt = TestDb.Int("select max(SelectionId) from tblTimeTable where BranchId=@p0", b);
                X("insert into tblTimeTableDetails (SelectionId, DayId, Period, SubjectId) values (@p0,1,1,@p1)", tt, subj);
                // The 2023 timetable returns WEF formatted and its period subject; 2024 has none.
                DataSet p = dal.GetPreviousTimeTable(c, b, f.Cls.Sem1, 1, 2023);
                Assert.Equal("01-Aug-2023", One(p.Tables[0])["WEF"]);
                Assert.Equal(subj, I(One(p.Tables[1])["SubjectId"]));
                Assert.Empty(dal.GetPreviousTimeTable(c, b, f.Cls.Sem1, 1, 2024).Tables[0].Rows);
                // Two lesson-plan rows in different sections; the section filter keeps one.
                X("insert into tblLessonPlan (SubjectId, SessionId, SectionId, Unit) values (@p0,1,1,'Unit I'),(@p0,1,2,'Unit I')", subj);
                Assert.Equal("Unit I", One(dal.GetPerviousLessonPlan("tblLessonPlan", subj, 1))["Unit"]);

                DataRow g = TestDb.Rows(dal.GetPreviousCollegeStrength(2023, out err).Tables[0], "CourseName", "C" + f.Sfx).Single();
                Assert.Equal(TestDb.Int("select count(*) from tblRollNumbers where CId=@p0", c), I(g["Total"]));
                // Gender 'M' includes the student, 'F' gives nothing and '-' applies no gender
                // filter.
                Assert.Single(TestDb.Rows(dal.GetPreviousCollegeStrength(2023, f.Cls.Sem1, 'M', b), "StudentId", s));
                Assert.Empty(dal.GetPreviousCollegeStrength(2023, f.Cls.Sem1, 'F', b).Rows);
                Assert.Single(TestDb.Rows(dal.GetPreviousCollegeStrength(2023, f.Cls.Sem1, '-', b), "StudentId", s));
            }
            finally
            {
                X("delete from tblLessonPlan where SubjectId=@p0", subj);
                X("delete from tblTimeTableDetails where SelectionId=@p0", tt);
                X("delete from tblTimeTable where BranchId=@p0", b);
                X("delete from tblAttendanceAttended where SerialNo=@p0", ser);
                X("delete from tblAttendanceHeld where SerialNo=@p0", ser);
                X("delete from tblCumulativeAttendance where BranchId=@p0", b);
            }
        }

        [Fact]
        public void ScholarshipAmountsAndManagementFees()
        {
            var dal = new CAPAdminDAL();
            int s1 = f.Student("V1"), s2 = f.Student("V2");
            X("insert into tblRevenueHeads (RevenueName) values (@p0)", "Tuition " + f.Sfx);
            int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", "Tuition " + f.Sfx);
            X("insert into tblFeeTypes (CourseId, RevenueId, Amount, YearId) values (@p0,@p1,50000,@p2)", f.Cls.CourseId, rev, f.Cls.Year1);
            int ft = TestDb.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev);
            try
            {
                // Only the first student becomes a management-quota admission ('M'), so only that
                // student is listed.
                X("update tblStudents set AdmissionType='M' where StudentId=@p0", s1);
                string err;
                DataSet ms = dal.GetManagementStudents(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, out err, 'M');
                Assert.Equal(s1, I(One(ms.Tables[0])["StudentId"]));
                // Student ids and amounts are parallel comma lists, and the trailing comma is
                // accepted. A second save overwrites the amount in tblFeesDues with 85000.
                Assert.Equal("", dal.SaveManagementStudentsTutionFee(s1 + ",", "90000,", ft));
                Assert.Equal(90000, I(One(dal.GetManagementStudents(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, out err, 'M').Tables[1])["Amount"]));
                Assert.Equal("", dal.SaveManagementStudentsTutionFee(s1.ToString(), "85000", ft));
                Assert.Equal(85000, TestDb.Int("select Amount from tblFeesDues where StudentId=@p0 and RevenueId=@p1", s1, rev));

                X("insert into tblScholarApplicationNo values (@p0,@p1),(@p2,@p3)", s1, "AP1" + f.Sfx, s2, "AP2" + f.Sfx);
                var amounts = TestDb.Tbl("RollNo,ApplicationNo,Amount:d", "V1" + f.Sfx, "AP1" + f.Sfx, 17500.0);
                // An application number that matches no student is named in the message.
                Assert.Contains("AP9" + f.Sfx, dal.ImportVidyaDeevenaAmount(2023, 1, rev, 1, "05-Mar-2024", TestDb.Tbl("RollNo,ApplicationNo,Amount:d", "X", "AP9" + f.Sfx, 1.0)));
                // A row for the second student is also rejected, and the message names that
                // student's roll number.
                Assert.Contains("V2" + f.Sfx, dal.ImportVidyaDeevenaAmount(2023, 1, rev, 1, "05-Mar-2024", TestDb.Tbl("RollNo,ApplicationNo,Amount:d", "V2" + f.Sfx, "AP2" + f.Sfx, 1.0)));
                Assert.Equal("", dal.ImportVidyaDeevenaAmount(2023, 1, rev, 1, "05-Mar-2024", amounts));
                // Empty from/to dates apply no date filter; ReleasedOn is formatted dd-MMM-yyyy.
                DataRow v = TestDb.Rows(dal.GetVidyaDeevenaDetails(2023, 1, "", "", false), "StudentId", s1).Single();
                Assert.Equal(17500, I(v["Amount"]));
                Assert.Equal("05-Mar-2024", v["ReleasedOn"]);
                Assert.Empty(TestDb.Rows(dal.GetVidyaDeevenaDetails(2023, 1, "06-Mar-2024", "31-Mar-2024", false), "StudentId", s1));
                // With true, the list holds those not yet paid: the second student is there and
                // the first is not.
                DataTable np = dal.GetVidyaDeevenaDetails(2023, 1, "", "", true);
                Assert.Single(TestDb.Rows(np, "StudentId", s2));
                Assert.Empty(TestDb.Rows(np, "StudentId", s1));
            }
            finally
            {
                X("delete from tblVidyaDeevena where StudentId in (@p0,@p1)", s1, s2);
                X("delete from tblScholarApplicationNo where StudentId in (@p0,@p1)", s1, s2);
                X("delete from tblFeesDues where RevenueId=@p0", rev);
                X("delete from tblFeeTypes where FeeTypeId=@p0", ft);
                X("delete from tblRevenueHeads where RevenueId=@p0", rev);
            }
        }

        [Fact]
        public void SmsGatewayLogInIsChangedAndPutBack()
        {
            var dal = new CAPAdminDAL();
            // The current login values are read first so the finally block can put them back.
            DataTable was = TestDb.Table("select Id, uidparamvalue, sidparamvalue, pwdparamvalue from tblSMSLoginDetails where Id=1");
            DataRow w = One(was);
            try
            {
                // The DAL returns the table's columns under other names: Id as rowid,
                // uidparamvalue as userid, sidparamvalue as senderid and pwdparamvalue as
                // password.
                Assert.Equal(w["uidparamvalue"], TestDb.Rows(dal.getloginpwddetails().Tables[0], "rowid", 1)[0]["userid"]);
                Assert.Equal("", dal.updatesmsloginpwddetails(1, "u" + f.Sfx, "SND", "pw" + f.Sfx));
                DataRow r = TestDb.Rows(dal.getloginpwddetails().Tables[0], "rowid", 1)[0];
                Assert.Equal("u" + f.Sfx, r["userid"]);
                Assert.Equal("SND", r["senderid"]);
                Assert.Equal("pw" + f.Sfx, r["password"]);
            }
            finally
            {
                // Writes the saved values back even if an assertion failed.
                X("update tblSMSLoginDetails set uidparamvalue=@p0, sidparamvalue=@p1, pwdparamvalue=@p2 where Id=1", w["uidparamvalue"], w["sidparamvalue"], w["pwdparamvalue"]);
            }
        }
    }
}
