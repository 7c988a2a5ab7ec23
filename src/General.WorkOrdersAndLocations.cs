/*
 * Builds HTML markup strings and fills Web Forms drop-down lists for several screens: a
 * certificate acknowledgement, employee and department pickers, a teacher's weekly timetable with
 * a workload summary, additional-work listings, location pickers and tables, and regulation
 * selectors. Each method queries its own data through a newly created CAPAdminDAL or CAPEmpDAL,
 * walks the returned rows, and appends markup to a StringBuilder or binds the rows to a control.
 * Several methods assign the shared objDal field before querying, so whichever call ran last
 * leaves its instance there. No method depends on another having been called first. Text read from
 * data rows is passed through HttpUtility.HtmlEncode before it is written into markup.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Linq;
using NsCAPDAL;

public partial class General
{
    /// <summary>
    /// Returns two blocks that list the same checklist items. The first is the applicant's
    /// statement of submission, with a signature line. The second is a receipt, headed by
    /// ReportHead(), with verification and signature columns. Utility buttons follow the two
    /// blocks. ArrCheckList must not be null because its Length is read. If the array is empty,
    /// both lists render as empty ol elements.
    /// </summary>
    public string GenerateEmployeeCheckListAcknowledgement(string EmployeeName, string SubmitDate, string[] ArrCheckList)
    {
        StringBuilder sb = new StringBuilder();

        // The outer div gets id tblReport and a white background, so the acknowledgement renders
        // as one fixed block on the page.
        sb.Append("<center><div id='tblReport' style='background-color:White'>");
        sb.Append("<table width='75%'>");
        sb.Append("<tr class='reportData1'><td colspan='2'><p style='text-align:justify;line-height: 20px;' >");
        sb.Append("The following certificates are submitted to " + CollegeName + " on date " + HttpUtility.HtmlEncode(SubmitDate));
        sb.Append("</p></td></tr>");
        sb.Append("<tr class='reportData1'><td style='width:10px'>&nbsp;</td><td align='left'><p style='text-align:justify;line-height: 20px;'>");
        sb.Append("<ol>");
        // Each checklist entry becomes one numbered li item. The order of the array is the order
        // of the numbering.
        for (int i = 0; i < ArrCheckList.Length; i++)
        {
            sb.Append("<li>" + HttpUtility.HtmlEncode(ArrCheckList[i]) + "</li>");
        }
        sb.Append("</ol>");  
        sb.Append("</p></td></tr>");
        sb.Append("<tr><td style='height:20px' colspan='2'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportData1'><td align='right' colspan='2'>Signature of the applicant</td></tr>");
        sb.Append("</table>");
        sb.Append("<br/><br/>");
        // The second table is the receipt half. It repeats the checklist and names the employee,
        // where the first half names CollegeName.
        sb.Append("<table width='75%' >");
        sb.Append("<tr><td colspan='2'>" + ReportHead() + "</td></tr>");
        sb.Append("<tr><td style='height:10px' colspan='2'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportData1'><td colspan='2'><p style='text-align:justify;line-height: 20px;'>");
        sb.Append("The following original certificates are received from " + HttpUtility.HtmlEncode(EmployeeName) + " on date " + HttpUtility.HtmlEncode(SubmitDate));
        sb.Append("</p></td></tr>");
        sb.Append("<tr><td style='height:10px'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportData1'><td style='width:10px'>&nbsp;</td><td align='left'><p style='text-align:justify;line-height: 20px;'>");
        sb.Append("<ol>");
        for (int i = 0; i < ArrCheckList.Length; i++)
        {
            sb.Append("<li>" + HttpUtility.HtmlEncode(ArrCheckList[i]) + "</li>");
        }
        sb.Append("</ol>");
        sb.Append("</p></td></tr>");
        sb.Append("<tr><td style='height:20px' colspan='2'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportData1'><td colspan='2'><table width='100%'>");
        // The inner table has three columns of 33%, 33% and the remainder, which place the three
        // signature captions at the left, centre and right.
        sb.Append("<tr><td align='left' style='width:33%'>Verified </td><td align='center' style='width:33%'>Signature of the A.O</td><td align='right'>Sinature of the Principal</td></tr>");
        sb.Append("</table></td></tr>");
        sb.Append("</table>");
        sb.Append("</div></center>");

        // The script string passed here empties _divreport's innerHTML and then calls
        // ResizeIFrame, so closing the report also resizes its frame.
        sb.Append("<br/>" + AppendUtilityButtons(true, "_divreport.innerHTML='';ResizeIFrame();"));
        return sb.ToString();
    }
    
    /// <summary>
    /// Returns a select element with id ddlNational that lists every nationality row. Each option
    /// uses the nationality text as both its value and its caption.
    /// </summary>
    public string ShowNationality()
    {
        StringBuilder sb = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetNationality();
        // The placeholder option has the value '-', which lets client code tell that no
        // nationality has been picked.
        sb.Append("<select id='ddlNational'><option value='-'>-Select-</option>");
        foreach (DataRow dr in dt.Rows)
        {
            sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["Nationality"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["Nationality"].ToString()) + "</option>");
        }
        sb.Append("</select>");
        return sb.ToString();

    }

    /// <summary>
    /// Returns a ten-row list box with id ddlStaff. It holds the employees of one department, with
    /// the employee id as each option's value and the employee code as its title.
    /// </summary>
    public string EmployeesListBox(int DepartmentId, int WidthPercent, string OnClickMethod)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<select id='ddlStaff' size='10'");
        // The width style is written only for a positive percentage, and the onclick handler only
        // for a non-empty method string.
        if (WidthPercent > 0)
            sb.Append("style='width:" + WidthPercent + "%' ");
        if (OnClickMethod != "")
            sb.Append("onclick='" + OnClickMethod + "' ");
        sb.Append(">");


        // When DepartmentId is zero or negative, no query runs and an empty list box is returned.
        if (DepartmentId > 0)
        {

            CAPEmpDAL objDal = new CAPEmpDAL();
            DataTable dtEmployee = objDal.GetEmployeesList(DepartmentId).Tables[0];
            if (dtEmployee != null)
            {
                foreach (DataRow dr in dtEmployee.Rows)
                {
                    sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["EmployeeId"].ToString()) + "' title='" + HttpUtility.HtmlEncode(dr["EmployeeCode"].ToString()) + "'>");
                    sb.Append(HttpUtility.HtmlEncode(dr["EmployeeName"].ToString()));
                    sb.Append("</option>");
                }
            }
        }

        sb.Append("</select>");
        return sb.ToString();
    }

    /// <summary>
    /// Binds the department list to a server DropDownList, with a placeholder entry at the top. For
    /// example, FirstItemText "-All-" becomes the first item with value 0, followed by the
    /// departments as GetDepartments(0) returns them.
    /// </summary>
    public void FillDepartmentDropDown(DropDownList deptDropDown, string FirstItemText, string OnChangeMethod)
    {
        CAPAdminDAL objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetDepartments(0);        
        // The placeholder row is inserted into the DataTable before DataBind, so the control
        // receives it as an ordinary first item with DepartmentId 0.
        DataRow dr = dt.NewRow();
        dr["DepartmentId"] = 0;
        dr["DepartmentName"]  = FirstItemText;
        dt.Rows.InsertAt(dr, 0);

        deptDropDown.DataTextField = "DepartmentName";
        deptDropDown.DataValueField = "DepartmentId";
        deptDropDown.DataSource = dt;
        deptDropDown.DataBind();

        // The onchange attribute is added only when a method string is given, so an empty string
        // leaves the control without a client handler.
        if (OnChangeMethod != "")
            deptDropDown.Attributes.Add("onchange", OnChangeMethod);
    }

    /// <summary>
    /// Returns a table with id tblDept that lays out one checkbox per department, two departments
    /// to a row. Each checkbox's name is the DepartmentId and its title is the department name.
    /// </summary>
    public string FillDepartmentsCheckBoxList()
    {
        objDal = new CAPAdminDAL();
        StringBuilder sb = new StringBuilder();

        DataTable dt = objDal.GetDepartments(0);

        sb.Append("<table width='90%' class='popupTable' cellpadding='2' cellspacing='0' id='tblDept'>");
        // The loop advances i once in the body and once in its header, so each pass consumes two
        // rows. With five departments the rows pair up as 0 and 1, 2 and 3, and 4 alone.
        for (int i = 0, k = dt.Rows.Count; i < k; i++)
        {
            DataRow dr = dt.Rows[i];

            sb.Append("<tr>");
            sb.Append("<td align='left'><input type='checkbox' name='" + HttpUtility.HtmlEncode(dr["DepartmentId"].ToString()) + "' title='" + HttpUtility.HtmlEncode(dr["DepartmentName"].ToString()) + "'/></td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(dr["DepartmentName"].ToString()) + "</td>");
            i++;

            if (i < k)
            {
                dr = dt.Rows[i];

                sb.Append("<td align='left'><input type='checkbox' name='" + HttpUtility.HtmlEncode(dr["DepartmentId"].ToString()) + "' title='" + HttpUtility.HtmlEncode(dr["DepartmentName"].ToString()) + "'/></td>");
                sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(dr["DepartmentName"].ToString()) + "</td>");
            }
            else
            {
                // An odd final department is padded with two empty cells, which keeps every row at
                // four columns.
                sb.Append("<td></td><td></td>");
            }

            sb.Append("</tr>");
        }
        sb.Append("</table>");

        return sb.ToString();
    }
    /// <summary>
    /// Returns a timetable grid for one employee, with six day rows against NoOfPeriods numbered
    /// period columns. GetEmployeeWorkOrder supplies both the rows and the period count. A null
    /// table yields an empty string.
    /// </summary>
    public string FillEmployeeWorkOrder(string EmployeeCode)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new CAPAdminDAL();

        int NoOfPeriods = 0;

        DataTable dt = objDal.GetEmployeeWorkOrder(EmployeeCode, out NoOfPeriods, "");

        if (dt != null)
        {
            // A period count of zero means there is nothing to lay out, so a message is shown
            // instead of an empty grid.
            if (NoOfPeriods > 0)
            {
                sb.Append("<table width='100%' class='reportTable' style='background-color:White'>");
                sb.Append("<tr  class='reportHeading2WithBackground'><td class='cellBorder'>Day</td>");
                for (int p = 1; p < NoOfPeriods + 1; p++)
                {
                    sb.Append("<td class='cellBorder'>Period" + p.ToString() + "<br/>");
                    sb.Append("</td>");
                }
                sb.Append("</tr>");

                // d runs from 1 to 6, giving six day rows. GetDay turns each number into that
                // row's caption.
                for (int d = 1; d < 7; d++)
                {
                    sb.Append("<tr><td class='cellBorder'><b>" + GetDay(d) + "</b></td>");


                    for (int p = 1; p < NoOfPeriods + 1; p++)
                    {
                        // When several rows share a day and period, only the first match (drw[0])
                        // is shown in the cell. Cells with no match show "-".
                        DataRow[] drw = dt.Select("DayID=" + d.ToString() + " AND Period=" + p.ToString());

                        sb.Append("<td class='cellBorder'>");
                        if (drw.Length > 0)
                        {
                            sb.Append(HttpUtility.HtmlEncode(drw[0]["SubjectCode"].ToString()) + " (" + HttpUtility.HtmlEncode(drw[0]["BranchCode"].ToString()) + ")<br/>(");
                            sb.Append(HttpUtility.HtmlEncode(drw[0]["CourseName"].ToString()) + ")<br/>(" + HttpUtility.HtmlEncode(drw[0]["SemesterName"].ToString()) + ", Sec-" + HttpUtility.HtmlEncode(drw[0]["SectionName"].ToString()) + ")");
                        }
                        else
                        {
                            sb.Append("-");
                        }
                        sb.Append("</td>");
                    }

                    sb.Append("</tr>");

                }
                sb.Append("</table>");
            }
            else
            {
                sb.Append("<span class='subMainHead' align='center'>No teaching subjects to running semester(s)</span>");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// A variant of the timetable. Its columns come from the distinct Period, StartTime and EndTime
    /// combinations in the data, not from a period count. A cell lists every class held in that
    /// slot. A two-column workload summary with a grand total follows the grid.
    /// </summary>
    public string FillEmployeeWorkOrder_Shift(string EmployeeCode)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new CAPAdminDAL();

        int NoOfPeriods = 0;

        DataTable dt = objDal.GetEmployeeWorkOrder(EmployeeCode, out NoOfPeriods, "");

        if (dt != null)
        {
            // Sorting the table's DefaultView by Period and then StartTime orders the header
            // columns. The same view is used again for the workload summary, and this sort stays
            // set on it.
            var dr = dt.DefaultView;
            dr.Sort = "Period,StartTime";

            // ToTable with distinct=true keeps one row per Period, StartTime and EndTime
            // combination. Two shifts that share a period number but start at different times
            // therefore become two separate columns.
            DataTable dtPeriods = dr.ToTable(true, "Period", "StartTime", "EndTime");

            if (dtPeriods.Rows.Count > 0)
            {
                sb.Append("<table width='100%' class='reportTable' style='background-color:White'>");
                sb.Append("<tr  class='reportHeading2WithBackground'><td class='cellBorder' align='center'>Day</td>");

                foreach (DataRow drPerieds in dtPeriods.Rows)
                {
                    DateTime dtPeriod = Convert.ToDateTime(drPerieds["StartTime"]);

                    sb.Append("<td class='cellBorder' align='center'>Period" + HttpUtility.HtmlEncode(drPerieds["Period"].ToString()) + "<br/>");
                    // StartTime is parsed and shown as a 12-hour time with AM or PM. EndTime is
                    // written as its raw string, so the two ends of a column can look different.
                    sb.Append(dtPeriod.ToString("hh:mm tt") + "<br/>To<br/> " + HttpUtility.HtmlEncode(drPerieds["EndTime"].ToString()));
                    sb.Append("</td>");

                }
                sb.Append("</tr>");

                for (int d = 1; d < 7; d++)
                {
                    sb.Append("<tr><td class='cellBorder' align='center'><b>" + GetDay(d) + "</b></td>");

                    foreach (DataRow dr1 in dtPeriods.Rows)
                    {
                        // A cell matches on day, period, start time and end time. Without the time
                        // terms, classes from different shifts with the same period number would
                        // share a cell.
                        DataRow[] drw = dt.Select("DayID=" + d.ToString() + " AND Period=" + dr1["Period"].ToString() + " And StartTime='" + dr1["StartTime"].ToString() + "' and endtime='" + dr1["endtime"].ToString() + "'");
                        sb.Append("<td class='cellBorder' align='center'>");
                        if (drw.Length > 0)
                        {
                            int i = 0;
                            foreach (DataRow dr2 in drw)
                            {
                                string branch = dr2["BranchCode"].ToString().Trim();

                                if (branch != string.Empty)
                                    branch = " (" + HttpUtility.HtmlEncode(branch) + ")";

                                sb.Append(HttpUtility.HtmlEncode(dr2["SubjectCode"].ToString()) + branch + "<br/>(");
                                sb.Append(HttpUtility.HtmlEncode(dr2["SemesterName"].ToString()) + ", Sec-" + HttpUtility.HtmlEncode(dr2["SectionName"].ToString()) + ")");
                                // A horizontal rule separates consecutive classes in the same
                                // slot. It is written only between entries, so one class gives no
                                // rule and three classes give two.
                                if (i < drw.Length - 1)
                                {
                                    sb.Append("<hr/>");
                                }
                                i++;
                            }
                        }
                        else
                        {
                            sb.Append("-");
                        }
                        sb.Append("</td>");
                    }

                    sb.Append("</tr>");

                }
                sb.Append("</table>");

                #region Required Hours

                // The distinct subjectid and sectionname pairs, sorted by subject and then
                // section, are the entries of the workload summary.
                DataRow[] drRson = dt.DefaultView.ToTable(true, "subjectid", "sectionname").Select("", "subjectid,sectionname");
                sb.Append("</br><table class='reportTable' cellpadding='2' cellspacing='0'>");

                int rCount = drRson.Length;
                int j = 0;
                int NoOfWorkLoad = 0;

                // Like the department checkbox table, this loop also increments j in its body, so
                // each table row shows two pairs. An odd last pair gets a non-breaking-space cell
                // beside it.
                for (; j < rCount; j++)
                {
                    sb.Append("<tr>");

                    sb.Append("<td class='cellBorder' align='left'>");
                    DataRow drSonn = drRson[j];
                    // For a pair, all the timetable rows that match it are taken. Their count is
                    // the number of weekly slots shown after the colon.
                    DataRow[] drSon = dt.Select("subjectid=" + drSonn["subjectid"].ToString() + " and sectionname=" + drSonn["sectionname"].ToString());

                    // The numeric sectionname plus 64 is converted to a character, so section 1
                    // prints as A and section 2 as B. The semester name, optional branch code and
                    // subject code come from the first matching row.
                    sb.Append(HttpUtility.HtmlEncode(drSon[0]["semestername"].ToString())
                              +
                              (drSon[0]["branchcode"].ToString() != string.Empty ? ", " + HttpUtility.HtmlEncode(drSon[0]["branchcode"].ToString()) : string.Empty)
                              + "- "
                              + (Convert.ToChar(Convert.ToInt16(drSon[0]["sectionname"]) + 64).ToString())
                              + "- "
                              + HttpUtility.HtmlEncode(drSon[0]["subjectcode"].ToString())
                              + ":"
                              + drSon.Length
                        );
                    // NoOfWorkLoad adds up the slot counts of every pair. For example, pairs with
                    // 4, 3 and 5 slots give a total of 12 in the footer row.
                    NoOfWorkLoad += drSon.Length;

                    sb.Append("</td>");
                    j++;

                    sb.Append("<td class='cellBorder' align='left'>");
                    if (j < rCount)
                    {
                        drSonn = drRson[j];
                        drSon = dt.Select("subjectid=" + drSonn["subjectid"].ToString() + " and sectionname=" + drSonn["sectionname"].ToString());

                        sb.Append(HttpUtility.HtmlEncode(drSon[0]["semestername"].ToString())
                              +
                              (drSon[0]["branchcode"].ToString() != string.Empty ? ", " + HttpUtility.HtmlEncode(drSon[0]["branchcode"].ToString()) : string.Empty)
                              + "- "
                              + (Convert.ToChar(Convert.ToInt16(drSon[0]["sectionname"]) + 64).ToString())
                              + "- "
                              + HttpUtility.HtmlEncode(drSon[0]["subjectcode"].ToString())
                              + ":"
                              + drSon.Length
                        );
                        NoOfWorkLoad += drSon.Length;
                    }
                    else
                    {
                        sb.Append("&nbsp;");
                    }
                    sb.Append("</td>");
                    sb.Append("</tr>");
                }

                // The total row spans both columns and prints the sum gathered from both halves of
                // each row.
                sb.Append("<tr><td align='left' class='cellBorder' colspan='2'><b>Total No.of work load:&nbsp;" + NoOfWorkLoad + "</b></td></tr>");

                sb.Append("</table>");
                #endregion
            }
            else
            {
                sb.Append("<span class='subMainHead' align='center'>No teaching subjects to running semester(s)</span>");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns a table of an employee's additional work, with a serial number, the work name, its
    /// scope, its period and a description. The header row is written even when the query returns
    /// null, so the caller always gets a table.
    /// </summary>
    public string FillEmployeeAdditionalWork(int EmployeeId)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new CAPAdminDAL();

        DataTable dt = objDal.GetFacultyAdditionalWork(EmployeeId);
        sb.Append("<table width='100%' cellspacing='0' cellpadding='2' class='reportTable'>");
        sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
        sb.Append("<td>Sl.No</td><td>Name Of Work</td><td>Related To</td><td>Period</td><td>Description</td>");
        sb.Append("</tr>");

        // Serial numbers start at 1 and rise by one per data row.
        int i = 1;
        if (dt != null)
        {
            char WorkType;
            char WorkPeriodType;
            string Period ;

            foreach(DataRow dr in dt.Rows)
            {
                // WorkType and WorkPeriodType are read as single characters. Convert.ToChar throws
                // if either value cannot be converted to one character.
                WorkType = Convert.ToChar(dr["WorkType"]);
                WorkPeriodType = Convert.ToChar(dr["WorkPeriodType"]);

                sb.Append("<tr>");
                sb.Append("<td class='cellBorder'>" + i + "</td>");
                sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["NameOfWork"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder'>");
                // Scope codes D, C and S map to Department, College and Society. Any other code
                // leaves the cell empty.
                if (WorkType == 'D')
                    sb.Append("Department");
                else if (WorkType == 'C')
                    sb.Append("College");
                else if (WorkType == 'S')
                    sb.Append("Society");
                sb.Append("</td>");

                Period = "";
                // Period type P shows the FDate to TDate range, and A shows a single year. Any
                // other type leaves the period cell empty, because Period is reset to an empty
                // string on each row.
                if (WorkPeriodType == 'P')
                {
                    Period = HttpUtility.HtmlEncode(dr["FDate"].ToString()) + " To " + HttpUtility.HtmlEncode(dr["TDate"].ToString());
                }
                else if (WorkPeriodType == 'A')
                {
                    Period = "For the year " + HttpUtility.HtmlEncode(dr["WorkYear"].ToString());
                }
                sb.Append("<td align='left' class='cellBorder'>" + Period + "</td>");
                sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["WorkDescription"].ToString()) + "</td>");
                sb.Append("</tr>");

                i++;
            }
        }
        sb.Append("</table>");
        return sb.ToString();
    }

    /// <summary>
    /// Returns a select element for one level of location, listing the children of ParentId. Its id
    /// follows from LocationType: S gives ddlState, D ddlDistrict, M ddlMandal and V ddlVillage.
    /// </summary>
    public string FillLocationsDropDown(char LocationType, int ParentId, string OnChangeMethod)
    {
        StringBuilder sb = new StringBuilder();
        string ddlname = "";
        // Any other type letter leaves ddlname empty, so the select is written with an empty id.
        if (LocationType == 'S')
            ddlname = "ddlState";
        else if (LocationType == 'D')
            ddlname = "ddlDistrict";
        else if(LocationType == 'M')
            ddlname = "ddlMandal";
        else if (LocationType=='V')
        ddlname="ddlVillage";

        // The placeholder option has the value 0. The onchange attribute is included only when a
        // method string is supplied.
        sb.Append("<select id='" + ddlname + "' "+  ((OnChangeMethod != "")? "onchange='" + OnChangeMethod + "'":"")+ "><option value='0'>-Select-</option>");
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetLocations(LocationType, ParentId);
        if (dt != null)
        {
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["LocationId"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["LocationName"].ToString()) + "</option>");
            }
        }
        sb.Append("</select>");
        return sb.ToString();
    }

    /// <summary>
    /// Returns a scrollable table, 200 pixels high, that lists the locations of one type under
    /// ParentId. Each row has Edit and Delete links calling _onEditClick and _onDeleteClick. The
    /// table id and column heading follow from the same S, D, M and V letters as the drop-down.
    /// </summary>
    public string FillLocationsTable(char LocationType, int ParentId)
    {
        StringBuilder sb = new StringBuilder();
        string tblName="";
        string tblHead="";

        if (LocationType == 'S')
        {
            tblName = "tblStates";
            tblHead = "State";
        }
        else if(LocationType == 'D')
        {
            tblName = "tblDistricts";
            tblHead = "District";
        }
        else if (LocationType == 'M')
        {
            tblName = "tblMandals";
            tblHead="Mandal";
        }
        else if (LocationType == 'V')
        {
            tblName = "tblVillages";
            tblHead="Village";
        }

        sb.Append("<div style='height:200px;overflow-y:scroll'><table width='100%' class='popupTable' id='" + tblName + "'>");
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetLocations(LocationType, ParentId);
        // The header row is written only when the query returns a table, so a null result gives an
        // empty table element.
        if (dt != null)
        {
            sb.Append("<tr class='gvHeaderStyle' align='left'>");
            sb.Append("<td>Sl.No</td><td>" + tblHead + "</td><td>Edit</td><td>Delete</td>");
            sb.Append("</tr>");
            int i = 1;
            string LocationName = "";
            int LocationId = 0;
            foreach (DataRow dr in dt.Rows)
            {
                LocationName = dr["LocationName"].ToString();
                // The id is converted to a 32-bit integer, matching the int it is stored in.
                LocationId = Convert.ToInt32(dr["LocationId"]);
                sb.Append("<tr align='left'>");
                sb.Append("<td>" + i + "</td>");
                sb.Append("<td>" + HttpUtility.HtmlEncode(LocationName) + "</td>");
                // The name is first escaped for the single-quoted JavaScript string, then
                // attribute-encoded because the handler sits inside a double-quoted onclick. The
                // browser undoes the attribute encoding before the script parses the string.
                sb.Append("<td><span class='spanLink' onclick=\"_onEditClick(" + LocationId + ",'" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(LocationName)) + "')\">Edit</span></td>");
                sb.Append("<td><span class='spanLink' onclick=\"_onDeleteClick(" + LocationId + ")\">Delete</span></td>");
                sb.Append("</tr>");
                i++;
            }
        }
        sb.Append("</table></div>");
        return sb.ToString();
    }

    /// <summary>
    /// Binds resource types to a DropDownList, with a caller-supplied default item inserted at the
    /// top.
    /// </summary>
    public void FillResourceTypes(DropDownList ddlType, string DefaultValue, string DefaultTest, string OnChangeMethod)
    {
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetResourceTypes();
        // The default row is filled by column position: DefaultValue goes into the first column
        // and DefaultTest into the second. Binding then reads the columns named ResourceTypeId and
        // ResourceType.
        DataRow dr = dt.NewRow();
        dr[0] = DefaultValue;
        dr[1] = DefaultTest;
        dt.Rows.InsertAt(dr, 0);

        ddlType.DataTextField = "ResourceType";
        ddlType.DataValueField = "ResourceTypeId";
        ddlType.DataSource = dt;
        ddlType.DataBind();

        if (OnChangeMethod != "")
            ddlType.Attributes.Add("onchange", OnChangeMethod);
    }

    /// <summary>
    /// Returns a select element with id ddlRegulation. It lists the regulations of one course when
    /// CourseId is positive and all regulations otherwise, below a default option built from the
    /// caller's value and text.
    /// </summary>
    public string FillRegulations(int CourseId, string DefaultValue, string DefaultText)
    {
        StringBuilder sb = new StringBuilder();

        DataTable dt = null;
        objDal = new CAPAdminDAL();

        if (CourseId > 0)
        {
            dt = objDal.GetRegulations(CourseId) ;
        }
        else
        {
            dt = objDal.GetRegulations();
        }

        sb.Append("<select id='ddlRegulation'>");
        sb.Append("<option value='" + DefaultValue + "'>" + DefaultText + "</option>");

        foreach (DataRow dr in dt.Rows)
        {
            sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["Regulation"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["Regulation"].ToString()) + "</option>");
        }
        sb.Append("<option value='SS'>SS</option>"); //Specials Semester
        sb.Append("</select>");

        return sb.ToString();
    }
    /// <summary>
    /// Same as the three-argument overload, except that it adds an onchange handler and appends no
    /// extra SS option after the data rows.
    /// </summary>
    public string FillRegulations(int CourseId, string DefaultValue, string DefaultText, string OnChangeMethod)
    {
        StringBuilder sb = new StringBuilder();

        DataTable dt = null;
        objDal = new CAPAdminDAL();

        if (CourseId > 0)
        {
            dt =objDal.GetRegulations(CourseId);
        }
        else
        {
            dt = objDal.GetRegulations();
        }

        // The onchange attribute is always written here, even when OnChangeMethod is empty.
        sb.Append("<select id='ddlRegulation' onchange='"+OnChangeMethod+"'>");
        sb.Append("<option value='" + DefaultValue + "'>" + DefaultText + "</option>");

        foreach (DataRow dr in dt.Rows)
        {
            sb.Append("<option value='" + HttpUtility.HtmlEncode(dr["Regulation"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["Regulation"].ToString()) + "</option>");
        }
        sb.Append("</select>");

        return sb.ToString();
    }
	
}
