/*
 * Builds HTML reports of semester internal marks from DataSet tables, and saves entered marks.
 * ShowSemesterInternalMarks fetches five tables through GetInternalMarks and builds a column list
 * of subjects. It records, per subject and exam, whether marks exist and the maximum marks, then
 * sums each student's positive marks and writes one row per student with per-exam cells, totals
 * and a percentage. ShowSemesterInternalMarks_Elective takes an already loaded DataSet and writes
 * one nested table per elective area. SaveSemesterInternalMarks flattens pipe-separated marks into
 * a DataTable and hands it, with a delete statement, to SaveInternalMarks. All three assign the
 * shared objDal field first.
 */
using System;
using System.Web;
using System.Data;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Text;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using AmountInWords;

public partial class General
{

	// ------------------------------- Semester Internal Marks ----------------------

	public string ShowSemesterInternalMarks(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester,
		bool IsShowName, string SortingOrder, bool HostelersReport, bool ShowAllSubjects)
	{
		StringBuilder SB = new StringBuilder();
		objDal = new NsCAPDAL.CAPAdminDAL();

		// teacherid stays 0 unless LevelId is present and not "1" and ShowAllSubjects is false;
		// only then is the session user id passed on to GetInternalMarks.
		int teacherid = 0;
		if (HttpContext.Current.Session["LevelId"] != null && HttpContext.Current.Session["LevelId"].ToString() != "1" && !ShowAllSubjects)
		{
			if (HttpContext.Current.Session["UserId"] != null)
			{
				// Convert.ToInt16 needs the session value to fit the Int16 range, otherwise the
				// conversion throws.
				teacherid = Convert.ToInt16(HttpContext.Current.Session["UserId"]);
			}
		}

		DataSet DsTables = objDal.GetInternalMarks(CourseId, BranchId, SemesterId, Section, ExamIds,teacherid);
		// Indices 0 to 4 are read below, so fewer than five tables, or a null DataSet, produce
		// only the database error message.
		if (DsTables != null && DsTables.Tables.Count >= 5)
		{
			// Exam ids are comma separated and names pipe separated, and they pair by position, so
			// ArrExamNames must have at least as many entries as ArrExamIds. For example, "3,5"
			// with "Mid1|Mid2" gives TotExams 2.
			string[] ArrExamIds = (ExamIds).Split(',');
			string[] ArrExamNames = (ExamNames).Split('|');
			int TotExams = ArrExamIds.Length;
			// Despite the names, table 0 holds subject rows (SubjectId, ShortForm, SubjectType)
			// and table 1 holds student rows (RollNo, StudentName, studentid, roomno).
			DataTable StudentTable = DsTables.Tables[0];
			DataTable SubjectsTable = DsTables.Tables[1];
			DataTable SubjectMaxMarksTable = DsTables.Tables[2];
			DataTable MarksTable = DsTables.Tables[3];
			DataTable MarksTable_Elective = DsTables.Tables[4];

			if (MarksTable.Rows.Count > 0)
			{
				// Holds each student's summed marks, which are later used for sorting, Gr.Total
				// and the percentage.
				SubjectsTable.Columns.Add("TotalMarks", typeof(double));

				// Subject types 'T', 'L' and 'Z' are added to Table in the order theory,
				// electives, labs, and that order sets the report's columns.
				DataRow[] ArrTheorySub = StudentTable.Select("SubjectType='T'");
				DataRow[] ArrLabSub = StudentTable.Select("SubjectType='L'");
				DataRow[] ArrElectiveSubjects = StudentTable.Select("subjecttype='Z'");

				// Table is the column layout. Its row order is the first index into SubjectHeld
				// and SubjectMaxMarks, so rows must keep their order once those arrays are filled.
				DataTable Table = new DataTable();
				Table.Columns.Add("SubjectId", Type.GetType("System.Int16"));
				Table.Columns.Add("ShortName", Type.GetType("System.String"));
				Table.Columns.Add("SubjectType", Type.GetType("System.Char"));
				Table.Columns.Add("MaxMarks", typeof(double));
				Table.Columns.Add("heldstatus", typeof(char));
				DataRow R;
				DataRow[] Ar;

				foreach (DataRow Dr in ArrTheorySub)
				{
					Ar = MarksTable.Select("subjectid=" + Dr["subjectid"].ToString());
					R = Table.NewRow();
					R["SubjectId"] = Dr["SubjectId"];
					R["ShortName"] = Dr["ShortForm"].ToString();
					R["SubjectType"] = 'T';
					// Y when marks exist for the subject in any exam. Theory and elective columns
					// are added either way.
					R["heldstatus"] = (Ar.Length>0)?"Y":"N";
					Table.Rows.Add(R);
				}

				foreach (DataRow Dr in ArrElectiveSubjects)
				{
					Ar = MarksTable.Select("subjectid=" + Dr["subjectid"].ToString());
					R = Table.NewRow();
					R["SubjectId"] = Dr["SubjectId"];
					R["ShortName"] = Dr["ShortForm"].ToString();
					R["SubjectType"] = 'Z';
					R["heldstatus"] = (Ar.Length > 0) ? "Y" : "N";
					Table.Rows.Add(R);
				}

				//Show a consolidated lab subject if the subject has atleast on of the 
				//given exams marks
				string LabName = "";
				// A lab column is added only when MarksTable has at least one row for that lab
				// subject, across any exam.
				foreach (DataRow LabDr in ArrLabSub)
				{
					LabName = LabDr["ShortForm"].ToString();
					Ar = MarksTable.Select("SubjectId=" + LabDr["SubjectId"].ToString());
					if (Ar.Length > 0)
					{
						int iCnt = 0;
						for (int i = 0; i < TotExams; i++)
						{
							Ar = MarksTable.Select("SubjectId=" + LabDr["SubjectId"].ToString() + " And ExamId=" + ArrExamIds[i]);
							if (Ar.Length > 0)
								iCnt = iCnt + 1;
						}
						// Make a new datarow for Lab stuff
						R = Table.NewRow();
						R["SubjectId"] = LabDr["SubjectId"];
						R["ShortName"] = LabName;
						R["SubjectType"] = 'L';
						R["heldstatus"] = "Y";
						Table.Rows.Add(R);
					}
				}
				//We now have all required subjects in "table"
				bool[,] SubjectHeld = new bool[Table.Rows.Count, TotExams];
				double[,] SubjectMaxMarks = new double[Table.Rows.Count, TotExams];

				int si = 0;
				foreach (DataRow DrSub in Table.Rows)
				{
					// The maxmarks column takes the first exam's maximum, or 0. It is shown in the
					// header only when there is a single exam.
					Ar = SubjectMaxMarksTable.Select("subjectid=" + DrSub["subjectid"].ToString() + " and examid=" + ArrExamIds[0]);
					if (Ar.Length > 0)
						DrSub["maxmarks"] = Ar[0]["maxmarks"];
					else
						DrSub["maxmarks"] = 0;

					for (int ei = 0; ei < TotExams; ei++)
					{
						Ar = MarksTable.Select("subjectid=" + DrSub["subjectid"].ToString() + " and examid=" + ArrExamIds[ei]);
						// Held means at least one student has a mark row for this subject and
						// exam.
						if (Ar.Length > 0) SubjectHeld[si, ei] = true; else SubjectHeld[si, ei] = false;

						Ar = SubjectMaxMarksTable.Select("subjectid=" + DrSub["subjectid"].ToString() + " and examid=" + ArrExamIds[ei]);
						// A missing maximum leaves the array's default of 0.
						if (Ar.Length > 0)
							SubjectMaxMarks[si, ei] = Convert.ToDouble(Ar[0]["maxmarks"]);
					}
					si++;
				}

				Table.AcceptChanges();

				string RollNo = "";
				// For ids "3,5" this builds " And (ExamId=0 Or ExamId=3 Or ExamId=5)". The leading
				// ExamId=0 lets every id be appended with "Or".
				string strSubList = " And (ExamId=0 ";
				for (int ils = 0; ils < ArrExamIds.Length; ils++)
				{
					strSubList += " Or ExamId=" + ArrExamIds[ils];
				}
				strSubList += ")";
				foreach (DataRow DrStu in SubjectsTable.Rows)
				{
					RollNo = DrStu["RollNo"].ToString();
					// Only marks above 0 are summed, so negative (absent) entries add nothing.
					// With no matching rows, Compute yields DBNull, which leaves TotalMarks empty;
					// the later DBNull and empty-string checks depend on that.
					object AggMarks = MarksTable.Compute("Sum(Marks)", "RollNo='" + DrStu["RollNo"].ToString() + "' And Marks>0 " + strSubList);
					if (AggMarks != null)
					{
						DrStu["TotalMarks"] = AggMarks;
					}
				}
				SubjectsTable.AcceptChanges();

				// The name column is hidden by style rather than left out, so every row keeps the
				// same number of cells.
				string displayname = IsShowName ? "" : " style='display:none'";

				SB.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:1000px'>");
				SB.Append("<table width='98%' cellspacing='0' cellpadding='2' border='1' style='border-collapse:collapse;border-color:Black'>");
				// Exam names are added to the heading only when more than one exam is selected.
				string Heading = Course + ", " + Semester + " " + (Branch != "" ? ", " + Branch : "") + " INTERNAL MARKS " + (TotExams > 1 ? " - " + ExamNames : "");
				SB.Append("<tr><td>" + ReportHead(HttpUtility.HtmlEncode(Heading.ToUpper())) + "</td></tr>");
				SB.Append("<tr><td><table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");

				//Theory/lab header
				SB.Append("<tr class='reportHeading2WithBackground' align='left'><td class='cellBorder'>Sl.No</td><td class='cellBorder'>Roll.No</td><td " + displayname + " class='cellBorder'>Student Name</td>");
				foreach (DataRow Dr in Table.Rows)
				{
					// With several exams each subject spans one cell per exam plus a TOT cell.
					// With one exam the subject's maximum is shown in brackets instead.
					SB.Append("<td colspan='" + (TotExams>1?(TotExams + 1):TotExams) + "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(Dr["ShortName"].ToString()) + ((ArrExamIds.Length == 1 && Convert.ToDouble(Dr["maxmarks"]) > 0) ? "<br/>(" + Dr["maxmarks"].ToString() + ")" : String.Empty) + "</td>");
				}
				if (Table.Rows.Count > 0)
				{
					// Total spans one cell per exam, and Gr.Total is added only for several exams.
					SB.Append("<td class='cellBorder' colspan='" + TotExams + "' align='center' >Total</td>");
					if (TotExams > 1) { SB.Append("<td class='cellBorder' align='center'>Gr.Total</td>"); }
				}

				SB.Append("<td class='cellBorder' align='center'>%</td>");
				SB.Append("</tr>");

				//max marks - exams header
				if (TotExams > 1)
				{
					// k follows Table's row order, matching si above, to read SubjectMaxMarks.
					int k = 0;
					SB.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'></td><td></td><td " + displayname + "></td>");
					foreach (DataRow Dr in Table.Rows)
					{
						for (int i = 0; i < TotExams; i++)
						{
							SB.Append("<td align='center' style='white-space:nowrap' class='cellBorder'>"
								+HttpUtility.HtmlEncode(ArrExamNames[i]) +"<br/>("
								+ SubjectMaxMarks[k,i]  + ")</td>");
						}
						SB.Append("<td align='center' class='cellBorder'>TOT</td>");
						k++;
					}
					// Blank cells under the Total and Gr.Total columns, with the cell at 205 under
					// %.
					if (TotExams > 1 && Table.Rows.Count > 0)
					{
						for (int i = 0; i < TotExams; i++)
						{
							SB.Append("<td class='cellBorder' align='center'>&nbsp;</td>");
						}
						SB.Append("<td class='cellBorder' align='center'>&nbsp;</td>");
					}
					SB.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
					SB.Append("</tr>");
				}

				//Data
				DataRow[] ArrSorted = null;
				// SortingOrder is appended to the sort expression, for example "DESC" gives
				// "TotalMarks DESC". An empty value sorts by roll number. Hostelers reports drop
				// students whose roomno is '-'.
				if (SortingOrder != "")
				{
					if (!HostelersReport)
					{
						ArrSorted = SubjectsTable.Select("RollNo<>''", "TotalMarks " + SortingOrder);
					}
					else
					{
						ArrSorted = SubjectsTable.Select("roomno<>'-'", "TotalMarks " + SortingOrder);
					}
				}
				else
				{
					if (!HostelersReport)
					{
						ArrSorted = SubjectsTable.Select("RollNo<>''", "rollno");
					}
					else
					{
						ArrSorted = SubjectsTable.Select("roomno<>'-'", "rollno");
					}
				}

				int slno = 1;
				foreach (DataRow Dr in ArrSorted)
				{
					RollNo = Dr["RollNo"].ToString();

					SB.Append("<tr align='left'><td class='cellBorder'>" + slno + "</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(RollNo) + "</td><td " + displayname
						+ " class='cellBorder'>" + HttpUtility.HtmlEncode(Dr["StudentName"].ToString()) + "</td>");

					// Per-student accumulators, one slot per exam: ti is the sum of marks, tmax
					// the sum of maximums, and isheld whether any mark row exists. MaxMarks is the
					// grand maximum used for the percentage.
					double[] ti = new double[TotExams];
					double[] tmax = new double[TotExams];
					bool[] isheld = new bool[TotExams];

					double MaxMarks = 0;

					int j=0;
					foreach (DataRow SubjDr in Table.Rows)
					{
						// An elective's cells count only when MarksTable_Elective links this
						// studentid to the elective. Otherwise dashes are written and its maximums
						// are not added.
						bool is_elect_stu_ok = true;
						//consider electives
						if (SubjDr["subjecttype"].ToString() == "Z")
						{
						  DataRow[] rows=MarksTable_Elective.Select("studentid=" + Dr["studentid"].ToString()+" and electiveid=" + SubjDr["subjectid"].ToString());
						  if (rows.Length==0)
						  {
							is_elect_stu_ok=false;
						  }
						}

						if (is_elect_stu_ok)
						{
						  // -2 marks "no mark row found yet", and the first row found resets it to
						  // 0. For example, marks 8 and -1 give TOT 8 with an "A" cell. With no
						  // rows at all the TOT cell is blank.
						  double studenttotal = -2;
						  for (int i = 0; i < TotExams; i++)
						  {
							  if (SubjectHeld[j, i])
							  {
								  // Maximums are added whenever the subject was held for the exam,
								  // even if this student has no row or was absent, so they still
								  // count in the percentage denominator.
								  MaxMarks += SubjectMaxMarks[j, i];
								  tmax[i] += SubjectMaxMarks[j, i];

								  DataRow[] ArrMarks = MarksTable.Select("RollNo='" + Dr["RollNo"].ToString() + "' And ExamId=" + ArrExamIds[i] + " And SubjectId=" + SubjDr["SubjectId"].ToString());
								  if (ArrMarks.Length > 0)
								  {
									  studenttotal = (studenttotal >= 0) ? studenttotal : 0;
									  // A null mark gives a blank cell but still marks the exam as
									  // held for this student.
									  if (ArrMarks[0]["Marks"] != DBNull.Value)
									  {
										  double studentmarks = Convert.ToDouble(ArrMarks[0]["Marks"]);
										  // Negative marks are shown as "A" with the absent class.
										  if (studentmarks >= 0)
										  {
											  SB.Append("<td align='center' class='cellBorder'>" + studentmarks + "</td>");
											  ti[i] += studentmarks;
											  studenttotal += studentmarks;
										  }
										  else SB.Append("<td align='center' class='absent'>A</td>");
									  }
									  else SB.Append("<td class='cellBorder'>&nbsp;</td>");
									  isheld[i] = true;
								  }
								  else SB.Append("<td class='cellBorder'>&nbsp;</td>");
							  }
							  else SB.Append("<td class='cellBorder'>&nbsp;</td>");
						  }
						  // The per-subject TOT cell exists only for several exams, matching the
						  // header's colspan of TotExams+1.
						  if (TotExams > 1)
						  {
							  SB.Append("<td class='cellBorder' align='center'>" + ((studenttotal >= 0) ? studenttotal.ToString() : "&nbsp;") + "</td>");
						  }
						}
						else
						{
						   // The dash cells keep a non-enrolled elective as wide as the header:
						   // TotExams cells plus TOT.
						   for (int i = 0; i < TotExams; i++)
						   {
							  SB.Append("<td class='cellBorder' align='center'>-</td>");
						   }
						   if (TotExams > 1)
						   {
							  SB.Append("<td class='cellBorder' align='center'>-</td>");
						   }
						}
						j++;
					}
					if (Table.Rows.Count > 0)
					{
						for (int i = 0; i < TotExams; i++)
						{
							if (isheld[i])
							{
								// Shown as obtained/maximum, for example "42/50".
								SB.Append("<td align='center' class='cellBorder'>" + ti[i].ToString() + "/" + tmax[i].ToString() + "</td>");
							}
							else
							{
								SB.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
							}
						}
						if (TotExams > 1)
						{
							// Gr.Total shows TotalMarks, the sum over all of the student's
							// positive marks for the listed exams, over this row's MaxMarks.
							SB.Append("<td align='center' class='cellBorder'>"
								+ (Dr["TotalMarks"].ToString() != string.Empty ? Dr["TotalMarks"].ToString() + "/" + MaxMarks.ToString() : "&nbsp;")
								+ "</td>");
						}
						SB.Append("<td class='cellBorder' align='center'>");
						if (MaxMarks > 0 && Dr["totalmarks"] != DBNull.Value)
						{
							// For example, 84 / 120 * 100 = 70, which is written as "70.00".
							double p=Convert.ToDouble(Dr["totalmarks"]) / MaxMarks * 100;
							SB.Append(p.ToString("#.00"));
						}
						else SB.Append("&nbsp;");
						SB.Append("</td>");
					}
					SB.Append("</tr>");
					slno++;
				}

				SB.Append("</table>");
				SB.Append("</td></tr>");
				SB.Append("</table>");
				SB.Append("</div></center><br/>");
				SB.Append(AppendUtilityButtons(true, ""));
			}
			else
			{
				SB.Append("<span class='style24'>No marks entered.</span>");
			}
		}
		else
		{
			SB.Append("<span class='style24'>Sorry, database error</span>");
		}
		return SB.ToString();
	}

	//Student's internal report -- combines the two reports: 1.tt and 2.electives
	public string ShowSemesterInternalMarks_Elective(DataSet DsTables, string ExamIds, string ExamNames, string Course, string Branch, string Semester,
		bool IsShowName, string SortingOrder)
	{
		// Expects at least five tables in DsTables, of which indices 0, 1, 3 and 4 are used. There
		// is no null or count check here.
		StringBuilder SB = new StringBuilder();
		objDal = new NsCAPDAL.CAPAdminDAL();

		string[] ArrExamIds = (ExamIds).Split(',');
		string[] ArrExamNames = (ExamNames).Split('|');
		int TotExams = ArrExamIds.Length;
		DataTable StudentTable = DsTables.Tables[0];
		DataTable SubjectsTable = DsTables.Tables[1];
		// Table 4 lists the elective areas (ElectiveId, ElectiveArea), and the student rows in
		// table 1 carry an ElectiveId.
		DataTable MarksTable = DsTables.Tables[3];
		DataTable ElectivesListTable = DsTables.Tables[4];

		if (MarksTable.Rows.Count > 0)
		{
			DataRow[] ArrTheorySub = StudentTable.Select("SubjectType='T'");
			DataRow[] ArrLabSub = StudentTable.Select("SubjectType='L'");

			string displayname = IsShowName ? "" : " style='display:none'";
			DataTable Table = new DataTable();
			Table.Columns.Add("SubjectId", Type.GetType("System.Int16"));
			Table.Columns.Add("ShortName", Type.GetType("System.String"));
			Table.Columns.Add("SubjectType", Type.GetType("System.Char"));

			SB.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
			SB.Append("<table width='98%' cellpadding='2' cellspacing='0' border='1' style='border-collapse:collapse;border-color:Black'>");

			// Unlike the main report, exam names are added to the heading only when exactly one
			// exam is selected.
			string Heading = Course + ", " + Semester + " " + (Branch != "" ? ", " + Branch : "") + " INTERNAL MARKS " + (TotExams == 1 ? " - " + ExamNames : "");
			SB.Append("<tr><td>" + ReportHead(HttpUtility.HtmlEncode(Heading.ToUpper())) + "</td></tr>");
			SB.Append("<tr><td><table width='100%'  id='tblDetails'>");

			DataRow R;

			// For each elective area, Table is cleared and rebuilt from theory subjects, that
			// area's electives and labs with marks. Each area gets its own nested table.
			foreach (DataRow ERow in ElectivesListTable.Rows)
			{
				Table.Rows.Clear();
				foreach (DataRow Dr in ArrTheorySub)
				{
					R = Table.NewRow();
					R["SubjectId"] = Dr["SubjectId"];
					R["ShortName"] = Dr["ShortForm"].ToString();
					R["SubjectType"] = 'T';
					Table.Rows.Add(R);
				}
				DataRow[] ArRElectives = StudentTable.Select("ElectiveId=" + ERow["ElectiveId"].ToString() + " And SubjectType='Z'");
				foreach (DataRow DrE in ArRElectives)
				{
					R = Table.NewRow();
					R["SubjectId"] = DrE["SubjectId"];
					R["ShortName"] = DrE["ShortForm"].ToString();
					R["SubjectType"] = 'Z';
					Table.Rows.Add(R);
				}

				//Show a consolidated lab subject if the subject has atleast on of the 
				//given exams marks
				foreach (DataRow LabDr in ArrLabSub)
				{
					LabDr["ShortForm"].ToString();
					DataRow[] Ar = MarksTable.Select("SubjectId=" + LabDr["SubjectId"].ToString());
					if (Ar.Length > 0)
					{
						int iCnt = 0;
						for (int i = 0; i < TotExams; i++)
						{
							Ar = MarksTable.Select("SubjectId=" + LabDr["SubjectId"].ToString() + " And ExamId=" + ArrExamIds[i]);
							if (Ar.Length > 0)
								iCnt = iCnt + 1;
						}
						// Make a new datarow for Lab stuff
						R = Table.NewRow();
						R["SubjectId"] = LabDr["SubjectId"];
						R["ShortName"] = LabDr["ShortForm"].ToString();
						R["SubjectType"] = 'L';
						Table.Rows.Add(R);
					}
				}
				// Table1 holds roll numbers and totals for this area's students so they can be
				// sorted by total.
				DataTable Table1 = new DataTable();
				Table1.Columns.Add(new DataColumn("RollNo", typeof(string)));
				Table1.Columns.Add(new DataColumn("TotalMarks", typeof(double)));

				DataRow[] ArrStu = SubjectsTable.Select("ElectiveId=" + ERow["ElectiveId"].ToString());

				string RollNo = "";
				foreach (DataRow DrStu in ArrStu)
				{
					RollNo = DrStu["RollNo"].ToString();

					// No exam filter is applied, so the total covers positive marks for every exam
					// present in MarksTable. It is DBNull when there are none.
					object AggMarks = MarksTable.Compute("Sum(Marks)", "RollNo='" + RollNo + "' And Marks>0");

					R = Table1.NewRow();
					R["RollNo"] = RollNo;
					R["TotalMarks"] = AggMarks;
					Table1.Rows.Add(R);
				}
				SB.Append("<tr class='reportHeading2WithBackground'><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(ERow["ElectiveArea"].ToString()) + "</td></tr>");
				SB.Append("<tr><td><table width='100%' cellspacing='0' border='1' id='" + HttpUtility.HtmlAttributeEncode(ERow["ElectiveArea"].ToString()) + "'>");
				SB.Append("<tr class='reportHeading2WithBackground' align='left'><td class='cellBorder'>Sl.No</td>");
				SB.Append("<td class='cellBorder'>Roll.No</td><td " + displayname + " class='cellBorder'>Student Name</td>");
				foreach (DataRow Dr in Table.Rows)
				{
					SB.Append("<td colspan='" + TotExams + "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(Dr["ShortName"].ToString()) + "</td>");
				}

				SB.Append("<td colspan='" + TotExams + "' class='cellBorder'>Total</td>");
				if (TotExams > 1) { SB.Append("<td align='center' class='cellBorder'>Gr.Total</td>"); }
				SB.Append("</tr>");

				if (TotExams > 1)
				{
					SB.Append("<tr class='reportHeading2'><td class='cellBorder'></td><td class='cellBorder'></td><td class='cellBorder' " + displayname + "></td>");
					foreach (DataRow Dr in Table.Rows)
					{
						char subtype = Convert.ToChar(Dr["SubjectType"]);
						for (int i = 0; i < TotExams; i++)
						{
							SB.Append("<td align='center' style='white-space:nowrap' class='cellBorder'>" + HttpUtility.HtmlEncode(ArrExamNames[i]) + "</td>");
						}
					}
					for (int i = 0; i < TotExams; i++)
					{
						SB.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(ArrExamNames[i]) + "</td>");
					}
					SB.Append("<td class='cellBorder'>&nbsp;</td>");
					SB.Append("</tr>");
				}
				int slno = 1;
				// A null sort keeps Table1's insertion order, which is the order of the student
				// rows.
				ArrStu = Table1.Select("RollNo<>''", (SortingOrder != "") ? "TotalMarks " + SortingOrder : null);
				foreach (DataRow Dr in ArrStu)
				{
					// ArStu[0] always exists because every roll number in Table1 came from
					// SubjectsTable.
					DataRow[] ArStu = SubjectsTable.Select("RollNo='" + Dr["RollNo"].ToString() + "'");
					RollNo = Dr["RollNo"].ToString();

					SB.Append("<tr class='reportData2' align='left'><td class='cellBorder'>" + slno + "</td>");
					SB.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
					SB.Append("<td " + displayname + " class='cellBorder'>" + HttpUtility.HtmlEncode(ArStu[0]["StudentName"].ToString()) + "</td>");
					DataRow[][] ArrMarks = new DataRow[TotExams][];
					int[] ti = new int[TotExams];
					bool[] isheld = new bool[TotExams];

					for (int i = 0; i < TotExams; i++)
					{
						ArrMarks[i] = MarksTable.Select("RollNo='" + RollNo + "' And ExamId=" + ArrExamIds[i]);
					}
					foreach (DataRow SubjDr in Table.Rows)
					{
						SubjDr["ShortName"].ToString();
						for (int i = 0; i < TotExams; i++)
						{
							DataRow[] ArrMarks1 = MarksTable.Select("RollNo='" + Dr["RollNo"].ToString() + "' "
									+ " And ExamId=" + ArrExamIds[i] + " And SubjectId=" + SubjDr["SubjectId"].ToString());
							if (ArrMarks1.Length > 0)
							{
								if (ArrMarks1[0]["Marks"] != DBNull.Value)
								{
									// Marks are converted to a 16-bit integer, so Convert rounds
									// fractional marks and the per-exam totals in ti are whole
									// numbers.
									int studentmarks = Convert.ToInt16(ArrMarks1[0]["Marks"]);
									if (studentmarks >= 0)
									{
										SB.Append("<td align='center' class='cellBorder'>" + studentmarks + "</td>");
										ti[i] += studentmarks;
									}
									else
										SB.Append("<td align='center' class='cellBorder'>A</td>");
										
								}
								else SB.Append("<td class='cellBorder'>&nbsp;</td>");
								isheld[i] = true;
							}
							else SB.Append("<td class='cellBorder'>&nbsp;</td>");
						}
					}
					// Per-exam totals are shown without maximums, unlike the main report.
					for (int i = 0; i < TotExams; i++)
					{
						if (isheld[i])
						{
							SB.Append("<td align='center' class='cellBorder'>" + ti[i] + "</td>");
						}
						else
						{
							SB.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
						}
					}
					if (TotExams > 1)
					{
						// Gr.Total uses Table1's TotalMarks and is blank when the sum was DBNull.
						SB.Append("<td align='center' class='cellBorder'>" + Dr["TotalMarks"].ToString() + "</td>");
					}
					SB.Append("</tr>");
					slno++;
				}
				SB.Append("</table>");
				SB.Append("</td></tr>");
			}
			SB.Append("<tr>&nbsp;<td>");
			SB.Append("</table></td></tr>");
			SB.Append("</table>");
			SB.Append("</div></center><br/>");
			SB.Append(AppendUtilityButtons(true, ""));
		}
		else
		{
			SB.Append("<span class='style24'>No marks entered.</span>");
		}

		return SB.ToString();
	}

	/// <summary>
	/// Save marks for the class.
	/// </summary>
	/// <param name="TableName"></param>
	/// <param name="ExamId"></param>
	/// <param name="ArrSubjectId"></param>
	/// <param name="ArrRollNo"></param>
	/// <param name="ArrMarks"></param>
	/// <returns></returns>
	public string SaveSemesterInternalMarks(string TableName, int ExamId, int[] ArrSubjectId, string[] ArrRollNo, string[] ArrMarks)
	{
		// Stays empty when TableName fails the check below.
		string result = string.Empty;

		DataTable InputTable = new DataTable();
		InputTable.Columns.Add("RollNo", typeof(string));
		InputTable.Columns.Add("ExamId", typeof(short));
		InputTable.Columns.Add("SubjectId", typeof(short));
		InputTable.Columns.Add("Marks", typeof(double));

		// ArrMarks[i] is a pipe-separated list for ArrRollNo[i], positioned like ArrSubjectId, and
		// a trailing pipe is trimmed. Each list needs at least ArrSubjectId.Length entries or
		// indexing throws.
		for (int i = 0; i < ArrRollNo.Length; i++)
		{
			string[] ArrMarkMarks = ArrMarks[i].TrimEnd('|').Split('|');
			for (int j = 0; j < ArrSubjectId.Length; j++)
			{
				// "-2" entries are skipped. For example, "12|-2|15|" with subjects {4,7,9} yields
				// rows for subject 4 (12) and subject 9 (15).
				if (ArrMarkMarks[j] != "-2")
				{
					DataRow Dr = InputTable.NewRow();
					Dr["RollNo"] = ArrRollNo[i];
					Dr["ExamId"] = ExamId;
					Dr["SubjectId"] = ArrSubjectId[j];
					// The string is converted to double by the DataRow, so every entry other than
					// "-2" must parse as a number.
					Dr["Marks"] = ArrMarkMarks[j];
					InputTable.Rows.Add(Dr);
				}
			}
		}

		// TableName is concatenated into SQL, so it is limited to letters, digits, underscore, dot
		// and brackets. A null name is treated as empty and rejected.
		if (!Regex.IsMatch(TableName ?? string.Empty, @"^[A-Za-z0-9_\.\[\]]+$"))
		{
			return result;
		}

		// Builds, for example, "Delete From T Where ExamId=2 And SubjectId In(4,7,9,0)". The
		// trailing 0 closes the list after the last comma and keeps the list valid when
		// ArrSubjectId is empty.
		string SubIdList = "Delete From " + TableName + " Where ExamId=" + ExamId + " And SubjectId In(";
		for (int i = 0; i < ArrSubjectId.Length; i++)
		{
			SubIdList += ArrSubjectId[i] + ",";
		}
		SubIdList += "0)";

		objDal = new NsCAPDAL.CAPAdminDAL();

		// Returns whatever SaveInternalMarks returns for the rows and the delete statement.
		result = objDal.SaveInternalMarks(TableName, InputTable, SubIdList);
		return result;
	}
}
