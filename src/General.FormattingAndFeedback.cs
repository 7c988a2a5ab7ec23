/*
 * Totals the maximum marks for an exam from a row of per-component maxima, builds HTML fragments
 * as strings, looks up photo files, and formats amounts and dates the Indian way. The HTML
 * fragments are dropdowns, a fee-card link, payment vouchers and a faculty feedback report. Most
 * builders take a DataTable or fetch one through a CAPAdminDAL, append markup to a StringBuilder
 * and return the string for the caller to place in a page. Each instance method that queries
 * through the shared objDal field assigns a new CAPAdminDAL to it just before use, so it does not
 * rely on an earlier call. The photo lookups read HttpContext.Current, so they only work while a
 * request is being handled.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NsCAPDAL;
using System.Text;
using System.IO;
using AmountInWords;
using System.Web.SessionState;
using System.Globalization;

public partial class General
{
    #region Calculate sum of Maxmarks in Exam

    /// <summary>
    /// Calculat sum of Maxmarks in Exam
    /// </summary>
    /// <param name="CourseId">Course ID</param>
    /// <param name="Batch">Batch</param>
    /// <param name="TableColums">Table Columns for which total marks required</param>
    /// <returns>Total marks in a exam</returns>
    public double ExamTotalMaxMarks(int CourseId, int Batch, DataColumnCollection TableColums, int MarksSemester)
    {
        // Running total for the exam; each subject column from index 2 onward adds to it, and the
        // column-only overload replaces it entirely when no maxima row is available.
        double _narrTotal = 0;
        objDal = new CAPAdminDAL();
        int NoOfTheorySubjects = 0;

        #region to get sum of given subjects


        // Returns one row of maximum marks per component for the course, batch and semester, and
        // gives through the out parameter how many theory subjects the batch has; that count caps
        // the 'Z' columns below.
        DataTable dtExamMaxMarks = objDal.GetMaxMarksByBatch(CourseId, Batch,MarksSemester, out NoOfTheorySubjects);

        if (dtExamMaxMarks != null)
        {
            if (dtExamMaxMarks.Rows.Count > 0)
            {
                // Only the first row is read, so every column of the same type adds the same
                // external and internal maxima from it.
                DataRow drMaxMarks = dtExamMaxMarks.Rows[0];  
                
                // Counts counted 'Z' theory columns, starting at 1 so that the comparison with
                // NoOfTheorySubjects can use <=.
                Int16 TCount = 1;
                // Columns 0 and 1 are skipped; only columns from index 2 onward are treated as
                // subject columns.
                for (int n = 2; n < TableColums.Count; n++)
                {

                    string strSubjectCode = TableColums[n].ColumnName;

                    #region "Get Exam Codes from the Col Headers"


                    // Column names are read as name_order or name_order_type; for example
                    // 'MATHS_3_T' splits into three parts and goes to the theory branch.
                    string[] strTemp = strSubjectCode.Split(Convert.ToChar("_"));

                    #endregion

                    if (strTemp.Length > 1)
                    {
                        // The order part must parse as a 16-bit integer, otherwise Convert.ToInt16
                        // throws and no total is returned.
                        Int16 iOrder = Convert.ToInt16(strTemp[1]);
                        //Get the sno part of column
                        //Get The Exam Code Part
                        char cExamType = '-';
                        // A name with only two parts keeps '-' as its type and falls to the fixed
                        // default marks in the else branch.
                        if (strTemp.Length > 2)
                        {
                            // Convert.ToChar on a string needs exactly one character, so a type
                            // part such as 'TH' throws a FormatException.
                            cExamType = Convert.ToChar(strTemp[2]);
                        }
                        if (cExamType != '-')
                        {
                            switch (cExamType)
                            {
                                // Each typed branch adds the external and internal maxima for that
                                // component. A DBNull in either column adds nothing, so a
                                // component with only one of the two set still contributes that
                                // one value.
                                case 'L':
                                    #region "MTech Lab"
                                    if (drMaxMarks["ExtLab"] != System.DBNull.Value)
                                    {
                                        _narrTotal += (Convert.ToDouble(drMaxMarks["ExtLab"]));
                                    }
                                    //check the internal nulls

                                    if (drMaxMarks["IntLab"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["IntLab"]);
                                    }
                                    #endregion

                                    break;
                                case 'P':
                                    #region "Project/Project Excutive Summary"
                                    if (drMaxMarks["ExtProject"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["ExtProject"]);
                                    }
                                    //check the internal nulls

                                    if (drMaxMarks["IntProject"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["IntProject"]);
                                    }
                                    #endregion

                                    break;
                                case 'M':
                                    #region "Mini project"
                                    if (drMaxMarks["ExtMiniProj"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["ExtMiniProj"]);
                                    }
                                    //check the internal nulls

                                    if (drMaxMarks["IntMiniProj"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["IntMiniProj"]);
                                    }
                                    #endregion

                                    break;
                                case 'V':
                                    #region "MTech Viva Voce"
                                    if (drMaxMarks["ExtViva"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["ExtViva"]);
                                    }
                                    //check the internal nulls

                                    if (drMaxMarks["IntViva"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["IntViva"]);
                                    }
                                    #endregion

                                    break;
                                case 'S':
                                    #region "MTech Seminar"
                                    if (drMaxMarks["ExtSeminar"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["ExtSeminar"]);
                                    }
                                    //check the internal nulls

                                    if (drMaxMarks["IntSeminar"] != System.DBNull.Value)
                                    {
                                        _narrTotal += Convert.ToDouble(drMaxMarks["IntSeminar"]);
                                    }
                                    #endregion
                                    break;

                                case 'Z':
                                case 'T':
                                    #region "Theory"
                                    // 'T' columns always add theory marks, while 'Z' columns add
                                    // them only until TCount passes NoOfTheorySubjects. With
                                    // NoOfTheorySubjects = 2 and three 'Z' columns, the first two
                                    // add ExtTheory + IntTheory and the third adds nothing.
                                    if (cExamType != 'Z' || (cExamType == 'Z' && TCount <= NoOfTheorySubjects))
                                    {
                                        if (drMaxMarks["ExtTheory"] != System.DBNull.Value)
                                        {
                                            _narrTotal += Convert.ToDouble(drMaxMarks["ExtTheory"]);
                                        }

                                        if (drMaxMarks["IntTheory"] != System.DBNull.Value)
                                        {
                                            _narrTotal += Convert.ToDouble(drMaxMarks["IntTheory"]);
                                        }
                                        // TCount advances only on a 'Z' column that was counted,
                                        // so 'T' columns never use up the theory allowance.
                                        if (cExamType == 'Z')
                                        {
                                            TCount++;
                                        }
                                    }
                                    #endregion
                                    break;
                                // Any other type letter adds nothing to the total.
                                default:
                                    _narrTotal += 0;
                                    break;
                            }
                        }
                        else
                        {
                            // Without a type code, fixed defaults apply: 75 when 'LAB' occurs in
                            // the upper-cased name after its first character, otherwise 100.
                            // 'PHYSICSLAB' gives 75, while 'LAB1' finds the match at index 0 and
                            // gives 100.
                            if (strTemp[0].ToUpper().IndexOf("LAB", 0) > 0)
                            {
                                _narrTotal += 75;
                            }
                            else
                                _narrTotal += 100; //default value as no subject code
                        }
                    }
                    else
                    {
                        // Same default rule for a column name that has no underscore at all.
                        if (strTemp[0].ToUpper().IndexOf("LAB", 0) > 0)
                        {
                            _narrTotal += 75;
                        }
                        else
                            _narrTotal += 100; //default value as no subject code
                    }
                }
            }
            else
            {
                // With an empty table, the overload that looks only at the columns supplies the
                // whole total instead of the per-type lookup.
                _narrTotal = ExamTotalMaxMarks(TableColums);
            }
        }
        else
        {
            // A null table takes the same fallback as an empty one.
            _narrTotal = ExamTotalMaxMarks(TableColums);
        }
        #endregion   
        return _narrTotal;
    }

    #endregion
    #region Convert UTC to IST
    /// <summary>
    /// Shifts the current UTC time by a fixed 330 minutes (5 hours 30 minutes). AddMinutes keeps
    /// the kind of UtcNow, so the result still carries DateTimeKind.Utc.
    /// </summary>
    public static DateTime ConvertUTCTimeToIndianTime()
    {
        System.DateTime dtGMT = System.DateTime.UtcNow;

        return dtGMT.AddMinutes(330);
    }
    #endregion
    #region Fill Dropdown
    /// <summary>
    /// Builds a select element as one HTML string: the optional onchange handler, then the optional
    /// first option, then one option per row from the named value and text columns. Row values are
    /// attribute-encoded and row texts HTML-encoded. A null or empty table yields a single '- no
    /// data -' option with value 0 after the first option.
    /// </summary>
    public string FillDropdowns(DataTable _dt, string Id, string DataTextField, string DataValueField, string FirstOptionText, string FirstOptionValue, string strFunction)
    {
        StringBuilder strbuilder = new StringBuilder();

        if (strFunction != "")
        {
            strbuilder.Append("<select id='" + Id + "' onchange='" + strFunction + "' >");
        }
        else
        {
            strbuilder.Append("<select id='" + Id + "'>");
        }
        if (FirstOptionText != "")
        {
            strbuilder.Append("<option value='" + FirstOptionValue + "' > " + FirstOptionText + "</option>");
        }
        if (_dt != null && _dt.Rows.Count > 0)
        {

            foreach (DataRow dr in _dt.Rows)
            {
                strbuilder.Append("<option value='" + HttpUtility.HtmlAttributeEncode(dr[DataValueField].ToString()) + "' >" + HttpUtility.HtmlEncode(dr[DataTextField].ToString()) + " </option>");
            }
        }
        else
        {
            strbuilder.Append("<option value='0' >- no data -</option>");
        }
        strbuilder.Append("</select>");

        return strbuilder.ToString();
    }
    /// <summary>
    /// Same output as the overload above, except that isAll inserts a '- All -' option with value 0
    /// ahead of the first option. With an empty table, both '- All -' and '- no data -' then carry
    /// value 0.
    /// </summary>
    public string FillDropdowns(DataTable _dt, string Id, string DataTextField, string DataValueField, string FirstOptionText, string FirstOptionValue, string strFunction,bool isAll)
    {
        StringBuilder strbuilder = new StringBuilder();

        if (strFunction != "")
        {
            strbuilder.Append("<select id='" + Id + "' onchange='" + strFunction + "' >");
        }
        else
        {
            strbuilder.Append("<select id='" + Id + "'>");
        }
        
        if (isAll == true)
        {
            strbuilder.Append("<option value='0'>- All -</option>");
        }
        if (FirstOptionText != "")
        {
            strbuilder.Append("<option value='" + FirstOptionValue + "' > " + FirstOptionText + "</option>");
        }
        if (_dt != null && _dt.Rows.Count > 0)
        {

            foreach (DataRow dr in _dt.Rows)
            {
                strbuilder.Append("<option value='" + HttpUtility.HtmlAttributeEncode(dr[DataValueField].ToString()) + "' >" + HttpUtility.HtmlEncode(dr[DataTextField].ToString()) + " </option>");
            }
        }
        else
        {
            strbuilder.Append("<option value='0' >- no data -</option>");
        }
        strbuilder.Append("</select>");

        return strbuilder.ToString();
    }
    #endregion

    #region Delete Temperary Files
    /// <summary>
    /// Delete Temperary Files
    /// </summary>
    /// <param name="_strFiles">string[]</param>
    public static void DeleteTempFiles(string[] _strFiles)
    {
        // Only paths that exist are deleted; missing files are skipped, so the same list can be
        // passed again without error.
        foreach (string strfile in _strFiles)
        {
            if (File.Exists(strfile))
            {
                File.Delete(strfile);
            }
        }
    }
    #endregion

    #region Retrun Student Photo
    /// <summary>
    /// Retrun Student Photo
    /// </summary>
    public string RetunStudentPhotoPath(string RollNo, string StudentId)
    {
        // The photo name is EncryptNew of the upper-cased roll number plus '.jpg'. MapPath
        // resolves it against the current request path, and every 'ajax' in that physical path is
        // replaced with 'StudentPhotos' to reach the photo folder.
        string strPhotoPath = EncryptNew(RollNo.ToUpper()) + ".jpg";
        string _strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "StudentPhotos");
        if (!File.Exists(_strPhotoPath))
        {
            // Second attempt, keyed on the student id, used only when no file exists under the
            // roll number.
            strPhotoPath = EncryptNew(StudentId) + ".jpg";
        }
        // Re-checks whichever name is now chosen; when neither file exists, the imgna.gif
        // placeholder from images is returned.
        if (File.Exists(HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "StudentPhotos")))
        {
            strPhotoPath = GetImagePath("StudentPhotos", strPhotoPath);
        }
        else
        {
            strPhotoPath = GetImagePath("images", "imgna.gif");
        }
        return strPhotoPath;
    }
    /// <summary>
    /// Show the employee photos
    /// </summary>
    public string RetunEmployeePhotoPath(string EmployeeCode, string EmployeeId)
    {
        // Same two-step lookup as the student photo: first the upper-cased employee code, then
        // 'EMP_' plus the employee id, with 'ajax' replaced by 'EmployeePhotos'.
        string strPhotoPath = EncryptNew(EmployeeCode.ToUpper()) + ".jpg";
        string _strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "EmployeePhotos");
        if (!File.Exists(_strPhotoPath))
        {
            strPhotoPath = EncryptNew("EMP_" + EmployeeId) + ".jpg";
        }
        if (File.Exists(HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "EmployeePhotos")))
        {
            strPhotoPath = GetImagePath("employeephotos", strPhotoPath);
        }
        else
        {
            strPhotoPath = GetImagePath("images", "imgna.gif");
        }
        return strPhotoPath;
    }

    #endregion
    #region Show Student PhotoPath For PDF
    /// <summary>
    /// Same lookup as RetunStudentPhotoPath, but it returns the physical path from MapPath instead
    /// of the GetImagePath result.
    /// </summary>
    public string RetunStudentPhotoPathPDF(string RollNo, string StudentId)
    {
        string strPhotoPath = EncryptNew(RollNo.ToUpper()) + ".jpg";
        string _strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "StudentPhotos");
        if (!File.Exists(_strPhotoPath))
        {
            strPhotoPath = EncryptNew(StudentId) + ".jpg";
        }
        if (File.Exists(HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "StudentPhotos")))
        {
            strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "StudentPhotos");
        }
        else
        {
            // The placeholder is mapped the same way, with 'ajax' in its physical path replaced by
            // 'images'.
            strPhotoPath = HttpContext.Current.Server.MapPath("imgna.gif").Replace("ajax", "images");
        }
        return strPhotoPath;
    }
    /// <summary>
    /// Employee counterpart of the physical-path lookup, using the same keys as
    /// RetunEmployeePhotoPath.
    /// </summary>
    public string RetunEmployeePhotoPathPDF(string EmployeeCode, string EmployeeId)
    {
        string strPhotoPath = EncryptNew(EmployeeCode.ToUpper()) + ".jpg";
        string _strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "EmployeePhotos");
        if (!File.Exists(_strPhotoPath))
        {
            strPhotoPath = EncryptNew("EMP_" + EmployeeId) + ".jpg";
        }
        if (File.Exists(HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "EmployeePhotos")))
        {
            strPhotoPath = HttpContext.Current.Server.MapPath(strPhotoPath).Replace("ajax", "EmployeePhotos");
        }
        else
        {
            strPhotoPath = HttpContext.Current.Server.MapPath("imgna.gif").Replace("ajax", "images");
        }
        return strPhotoPath;
    }

    #endregion
    #region Link for FeeCard
    public static string AppendFeeCardLink(string RollNo)
    {
        // The roll number is URL-encoded inside the window.open query string and HTML-encoded as
        // the link text, so the one value is escaped for each context it appears in.
        return "<a href='#' class='spanLink' onclick=\"window.open('studentfeecard.aspx?rollno=" + HttpUtility.UrlEncode(RollNo) + "','SProfile','width=800,height=500,locatio=no,scrollbars=yes,toolbars=no')\"   title='view FeeCard'>" + HttpUtility.HtmlEncode(RollNo) + "</a>";
    }

    #endregion
    #region Fill Seat Types DropDown
    /// <summary>
    /// Static, so it creates its own CAPAdminDAL rather than using objDal. OnChangeMethod is only
    /// tested for emptiness; when it is non-empty, the handler attached is _onSeatTypeChange(). The
    /// list always begins with '-All-' valued 0, and a null table leaves only that option.
    /// </summary>
    public static string FillSeatTypesDropDown(string OnChangeMethod)
    {
        StringBuilder sbSeatType = new StringBuilder();
        CAPAdminDAL objAdmin = new CAPAdminDAL();
        DataTable dt = objAdmin.ShowSeatTypes();
        sbSeatType.Append("<select id='ddlSeatType' ");
        if (OnChangeMethod != string.Empty)
        {
            sbSeatType.Append(" onchange='_onSeatTypeChange()'");
        }
        sbSeatType.Append("><option value='0'>-All-</option>");
        if (dt != null)
        {
            foreach (DataRow dr in dt.Rows)
            {
                sbSeatType.Append("<option value='" + HttpUtility.HtmlAttributeEncode(dr["seattypevalue"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["seattype"].ToString()) + "</option>");
            }
        }
        sbSeatType.Append("</select>");
        return sbSeatType.ToString();

    }

    #endregion
    #region "Fill User Deaprtment Dropdownlist"

    public string FillUserDepartments(bool ShowDepartmentData)
    {
        StringBuilder strDepartments = new StringBuilder();
        int LevelId = 0;

        // A missing LevelId leaves 0; a present one must be numeric, or Convert.ToInt16 throws.
        if (HttpContext.Current.Session["LevelId"] != null)
        {
            LevelId = Convert.ToInt16(HttpContext.Current.Session["LevelId"]);

        }
        // Returns an empty string unless the session level is 1 or the caller sets
        // ShowDepartmentData. Rows from GetDepartments(0) become options with no leading
        // placeholder.
        if (LevelId == 1 || ShowDepartmentData == true)
        {
            objDal = new CAPAdminDAL();
            DataTable dtDepartment = objDal.GetDepartments(0);
            strDepartments.Append("<select id='ddldepartment'>");
            foreach (DataRow dr in dtDepartment.Rows)
            {
                strDepartments.Append("<option value='" + HttpUtility.HtmlAttributeEncode(dr["departmentid"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["departmentname"].ToString()) + "</option>");
            }
            strDepartments.Append("</select>");
        }
        return strDepartments.ToString();
    }

   
    #endregion
    #region Create Voucher Report On White Paper
    /// <summary>
    /// Stacks two identical copies of the voucher in one 195 mm wide table, one above the other,
    /// separated by three blank rows.
    /// </summary>
    public string VoucherOnWhitePaper(int SlNo, string DOP, string PaidTo, string Narration, int Amount, string PaymentMethod, string VoucherNo)
    {
        StringBuilder strVoucher = new StringBuilder();
        strVoucher.Append("<div id='tblReport' style='background-color:White;'>");
        strVoucher.Append("<table style='width:195mm;' cellpadding='2' cellspacing='0' class='reportData2'>");
        strVoucher.Append("<tr><td valign='top'>");
        strVoucher.Append(VoucherGeneration(SlNo, DOP, PaidTo, Narration, Amount, PaymentMethod, VoucherNo));
        strVoucher.Append("</td></tr>");
        strVoucher.Append("<tr><td>&nbsp;</td></tr>");
        strVoucher.Append("<tr><td>&nbsp;</td></tr>");
        strVoucher.Append("<tr><td>&nbsp;</td></tr>");
        strVoucher.Append("<tr><td valign='top'>");
        strVoucher.Append(VoucherGeneration(SlNo, DOP, PaidTo, Narration, Amount, PaymentMethod, VoucherNo));
        strVoucher.Append("</td></tr>");
        strVoucher.Append("</table>");
        strVoucher.Append("</div>");
        return strVoucher.ToString();
    }
    /// <summary>
    /// Builds one voucher from top to bottom: the heading, the header from ReportHeadWithoutCode,
    /// the voucher number prefixed 'PV/' and the date, a two-line particulars table, the amount in
    /// words, and signature boxes.
    /// </summary>
    private string VoucherGeneration(int slNo, string dop, string paidTo, string narration, int amount, string paymentMethod,string voucherno)
    {
        StringBuilder sbVoucher = new StringBuilder();
        sbVoucher.Append("<table style='width:100%;' cellpadding='2' cellspacing='0' class='reportData2'>");
        //Head
        sbVoucher.Append("<tr><td align='center' class='reportMainHeading' colspan='2'");
        sbVoucher.Append(">PAYMENT VOUCHER</td></tr>");
        sbVoucher.Append("<tr><td valign='top'><table width='100%' cellpadding='2' cellspacing='0' class='reportTable'><tr>");
        sbVoucher.Append("<td style='width:145mm' class='cellBorder'>");
        sbVoucher.Append(ReportHeadWithoutCode(string.Empty));
        sbVoucher.Append("</td>");

        sbVoucher.Append("<td valign='top' class='cellBorder'>");
        sbVoucher.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
        sbVoucher.Append("<tr><td align='right' class='cellBorder'>Payment<br/>Voucher.No&nbsp;:</td><td align='left' class='cellBorder'>PV/" + HttpUtility.HtmlEncode(voucherno) + "</td></tr>");
        sbVoucher.Append("<tr><td align='right' class='cellBorder'>Date&nbsp;:</td><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dop) + "</td></tr>");
        sbVoucher.Append("</table></td></tr></table></td></tr>");

        sbVoucher.Append("<tr><td><table width='100%' cellpadding='2' cellspacing='0' class='reportTable'>");
        //table header
        sbVoucher.Append("<tr>");
        sbVoucher.Append("<td align='center' class='cellBorder' style='width:80%'><strong>Particulars</strong></td>");
        sbVoucher.Append("<td align='center' class='cellBorder' style='width:10%'><strong>Credit/Rs</strong></td>");
        sbVoucher.Append("<td class='cellBorder' align='center' style='width:10%'><strong>Debit/Rs</strong></td>");
        sbVoucher.Append("</tr>");

        //case one
        sbVoucher.Append("<tr>");
        // The payee and narration line shows the amount under Debit, and the 'Through' line below
        // shows the same amount under Credit, so the two columns match.
        sbVoucher.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(paidTo) + "(" + HttpUtility.HtmlEncode(narration) + ")</td>");
        sbVoucher.Append("<td class='cellBorder' style='font-size:18px'>&nbsp;</td>");
        sbVoucher.Append("<td align='center' class='cellBorder'>" + amount + "</td>");
        sbVoucher.Append("</tr>");
        sbVoucher.Append("<tr>");
        sbVoucher.Append("<td class='cellBorder' align='left'>Through ");
        // Payment method code 'CA' prints Cash and 'DD' prints DD; any other value, including
        // null, prints Cheque.
        if (paymentMethod == "CA")
        {
            sbVoucher.Append("Cash");
        }
        else if (paymentMethod == "DD")
        {
            sbVoucher.Append("DD");
        }
        else
        {
            sbVoucher.Append("Cheque");
        }
        sbVoucher.Append("</td>");
        sbVoucher.Append("<td align='center' class='cellBorder'>" + amount + "</td>");
        sbVoucher.Append("<td  class='cellBorder' style='font-size:18px'>&nbsp;</td>");
        sbVoucher.Append("</tr>");
        sbVoucher.Append("</table>");
        sbVoucher.Append("</td></tr>");

        sbVoucher.Append("<tr><td>&nbsp;</td></tr>");

        AmountInWords.AmountInWords objAiW = new AmountInWords.AmountInWords();
        // The integer amount is widened to decimal for the AmountInWords converter.
        sbVoucher.Append("<tr><td align='left'>Rupees in words&nbsp;<u>" + objAiW.ConvertIntoWords(Convert.ToDecimal(amount)) + "</u></td></tr>");

        //Abstract
        sbVoucher.Append("<tr><td>&nbsp;</td></tr>");
        sbVoucher.Append("<tr>");
        sbVoucher.Append("<td align='left'>");
        sbVoucher.Append("<table width='30%' class='reportTable' cellspacing='0' cellpadding='2'>");
        sbVoucher.Append("<tr><td align='center' style='width:50%' class='cellBorder'>Prepared by</td>");
        sbVoucher.Append("<td align='center' class='cellBorder'>Passed by</td></tr>");
        sbVoucher.Append("<tr><td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td></tr>");
        sbVoucher.Append("</table>");
        sbVoucher.Append("</td>");
        sbVoucher.Append("</tr>");
        sbVoucher.Append("<tr><td align='right'>Receiver's Sign</td></tr>");
        sbVoucher.Append("</table>");
        return sbVoucher.ToString();
    }
    #endregion
    #region Indian Culture Amount
    /// <summary>
    /// Indian Culuture amount conversion
    /// </summary>
    public static string IndianCultureAmount(double Amount, bool ShowCurrencySymbol)
    {
        string strAmount = string.Empty;
        // The en-IN culture with the 'n' format groups digits the Indian way with two decimals;
        // for example, 1234567.5 becomes 12,34,567.50.
        CultureInfo ci = new CultureInfo("en-IN", false);
        strAmount = String.Format(ci, "{0:n}", Amount);
        return strAmount;
    }
    public static string IndianCultureAmount(object Amount)
    {
        string strAmount = string.Empty;
        if (Amount != DBNull.Value)
        {
            CultureInfo ci = new CultureInfo("en-IN", false);
            strAmount = String.Format(ci, "{0:n}", Convert.ToDouble(Amount));
        }
        return strAmount;
    }
    #endregion
    #region Indian Date Format
    public static string IndianDateFormat(DateTime SourceDate)
    {
        System.Globalization.CultureInfo ci = new CultureInfo("en-GB");
        // The en-GB short date pattern writes day, month and year in that order, with two-digit
        // day and month and a four-digit year.
        return SourceDate.ToString("d", ci);

    }
    #endregion
    #region "Convert Date To Words"

    /// <summary>
    /// Convert Date To Words
    /// </summary>
    /// <param name="StrDate">dd/mm/yyyy</param>
    public static string ConvertDateToWords(string StrDate)
    {
        AmountInWords.AmountInWords awObj = new AmountInWords.AmountInWords();
        string _DateInWords = string.Empty;
        

        // Spells the date digit by digit rather than as whole numbers. Each day and year digit
        // goes through NumToWord, a '0' digit becomes 'Zero', and the month name from GetMonthName
        // sits between, joined by ' - '. A day of '07' starts as 'Zero ' followed by NumToWord(7).
        // The input needs at least three '/'-separated parts of digits, otherwise indexing or
        // Convert.ToDecimal throws.
        string[] DateInWords = StrDate.Split('/');
        //Day in Words
        for (int i = 0; i < DateInWords[0].Length; i++)
        {
            if (DateInWords[0].Substring(i, 1) != "0")
            {
                _DateInWords += awObj.NumToWord(Convert.ToDecimal(DateInWords[0].Substring(i, 1))) + " ";
            }
            else
            {
                _DateInWords += "Zero ";
            }
        }
        //Month in Words
        _DateInWords += " - " + GetMonthName(Convert.ToInt16(DateInWords[1]), false) + " - ";
        //Year in Words
        for (int i = 0; i < DateInWords[2].Length; i++)
        {
            if (DateInWords[2].Substring(i, 1) != "0")
            {
                _DateInWords += awObj.NumToWord(Convert.ToDecimal(DateInWords[2].Substring(i, 1))) + " ";
            }
            else
            {
                _DateInWords += "Zero ";
            }
        }
        return _DateInWords;
    }

    #endregion
    /// <summary>
    /// Show Feedback Report
    /// </summary>
    public string ShowFeedbackReport(int EmployeeId, int SubjectId, int PhaseId, int SectionId, int NoOfTerms, char ReportType)
    {
        // Builds a faculty feedback report as one HTML table. It holds a question-by-grade matrix
        // of response counts, per-question points and percentages, and column totals. When
        // students responded, it adds a summary with the overall percentage and grade.
        StringBuilder strFeedback = new StringBuilder();
        objDal = new CAPAdminDAL();
        int NoOfStudents = 0;
        // Tables 0, 1 and 2 of the data set are read as questions, grades and individual feedback
        // rows; NoOfStudents is the respondent count used in the percentage when there are no
        // terms.
        DataSet dsFeedback = objDal.GetStudentFeedback(EmployeeId, SubjectId, PhaseId, SectionId,out NoOfStudents);

        // A null data set, or one with fewer than three tables, produces only the error message
        // span.
        if (dsFeedback != null && dsFeedback.Tables.Count >= 3)
        {
            DataTable dtQuestions = dsFeedback.Tables[0];
            DataTable dtGrades = dsFeedback.Tables[1];
            DataTable dtFeedback = dsFeedback.Tables[2];
            strFeedback.Append("<table width='100%' cellpadding='1' cellspacing='0' class='reportTable'>");
            // Report type 'S' adds a legend row listing each grade description with its points.
            if (ReportType == 'S')
            {
                //Display the Grades Table
                strFeedback.Append("<tr>");
                strFeedback.Append("<td align='center'>");
                foreach (DataRow dr in dtGrades.Rows)
                {
                    strFeedback.Append("<div style='float:left'><b>" + HttpUtility.HtmlEncode(dr["gradedesc"].ToString()) + ":" + HttpUtility.HtmlEncode(dr["gradepoints"].ToString()) + "</b></div><div style='float:left;width:50px'>&nbsp;</div>");
                }
                strFeedback.Append("</td>");
                strFeedback.Append("</tr>");
            }
            strFeedback.Append("<tr><td valign='top'>");
            strFeedback.Append("<table width='100%'  cellspacing='0' cellpadding='2' class='reportTable'>");

            // Highest GradePoints among the grades; it is the per-response maximum in every
            // percentage below.
            double Maxvalue = 0;

            strFeedback.Append("<tr class='reportHeading2WithBackground'><td>Sl.No</td><td align='left'>Question</td>");
            foreach (DataRow dr in dtGrades.Rows)
            {
                int temp;
                // Each grade heading spans one column per term, or a single column when NoOfTerms
                // is 0, which matches the cells emitted for each question below.
                strFeedback.Append("<td nowrap='nowrap' colspan='" + ((NoOfTerms == 0) ? "1" : NoOfTerms.ToString()) + "'>" + HttpUtility.HtmlEncode(dr["GradeDesc"].ToString()) + "</td>");
                temp = Convert.ToInt16(dr["GradePoints"]);
                if (temp > Maxvalue)
                {
                    Maxvalue = temp;
                }
            }
            strFeedback.Append("<td class='headcellBorder'>Q.Wise<br/>Total</td>");
            strFeedback.Append("<td class='headcellBorder'>Q.Wise %</td>");
            strFeedback.Append("</tr>");
            // The second header row numbers the terms from 1 to NoOfTerms under every grade.
            if (NoOfTerms > 0)
            {
                //Show Terms here if any
                strFeedback.Append("<tr class='reportHeading2WithBackground'>");
                strFeedback.Append("<td colspan='2' class='headcellBorder'>Phases</td>");
                foreach (DataRow dr1 in dtGrades.Rows)
                {
                    for (int iTerms = 1; iTerms <= NoOfTerms; iTerms++)
                    {
                        strFeedback.Append("<td align='center' class='headcellBorder'>" + iTerms + "</td>");
                    }
                }
                strFeedback.Append("<td class='headcellBorder' colspan='2'>&nbsp;</td>");
                strFeedback.Append("</tr>");
            }
            int count = 1;
            double ObtainedPoints = 0;
            int[] TotalQCountbyTerm = new int[NoOfTerms];
            bool isFirstTime = true, isFirstQ = true;
            //Add grade code as a column
            int ColumnCount = (NoOfTerms == 0) ? 1 : NoOfTerms;
            // Totals across all questions, indexed by the grade's row position and by term (index
            // 0 when there are no terms). GradeCounts holds response counts, and GradePoints holds
            // counts times grade points.
            int[,] GradeCounts = new int[dtGrades.Rows.Count, ColumnCount];
            int[,] GradePoints = new int[dtGrades.Rows.Count, ColumnCount];

            ColumnCount = 0;
            double dblGrade = 0;
            double dblOverAllGrade = 0;
            foreach (DataRow drQuestion in dtQuestions.Rows)
            {
                // outtemp1 is the grade's row index into the totals arrays and restarts at 0 for
                // each question; outtemp2 counts this question's responses across all grades and
                // terms.
                int outtemp1 = 0;
                int outtemp2 = 0;
                strFeedback.Append("<tr>");
                strFeedback.Append("<td class='fbcellBorder'>" + count + "</td>");
                strFeedback.Append("<td align='left' class='fbcellBorder'>" + HttpUtility.HtmlEncode(drQuestion["Question"].ToString()) + "</td>");
                int Qv2 = 0;
                int GradePointsSum = 0;
                foreach (DataRow dr1 in dtGrades.Rows)
                {
                    Qv2 = 0;
                    if (NoOfTerms == 0)
                    {
                        strFeedback.Append("<td class='fbcellBorder'>");
                        // Counts the feedback rows for this question and grade with
                        // DataTable.Select. The ids are concatenated into the filter text, so they
                        // must be plain numbers for the expression to parse.
                        DataRow[] TermFeedBack = dtFeedback.Select("QuestionId=" + drQuestion["QuestionId"].ToString() + " And GradeId=" + dr1["GradeId"].ToString());
                        strFeedback.Append(TermFeedBack.Length);
                        // A cell's points are responses times grade points; for example, 6
                        // responses at 4 points add 24 to the question's sum.
                        Qv2 = TermFeedBack.Length * Convert.ToInt16(dr1["GradePoints"]);
                        GradePointsSum += Qv2;
                        GradeCounts[outtemp1, 0] += TermFeedBack.Length;
                        GradePoints[outtemp1, 0] += Qv2;
                        strFeedback.Append("</td>");
                    }
                    else
                    {
                        isFirstQ = true;
                        for (int iTerms = 1; iTerms <= NoOfTerms; iTerms++)
                        {
                            // With terms, the filter also matches TermId, so only feedback whose
                            // term number lies in 1..NoOfTerms is counted.
                            DataRow[] TermFeedBack = dtFeedback.Select("QuestionId=" + drQuestion["QuestionId"].ToString() + " And GradeId=" + dr1["GradeId"].ToString() + " And TermId=" + iTerms);
                            strFeedback.Append("<td class='fbcellBorder'>");
                            strFeedback.Append(TermFeedBack.Length);
                            if (isFirstTime == true)
                            {
                                if (isFirstQ == true)
                                {
                                    TotalQCountbyTerm[iTerms - 1] += TermFeedBack.Length;
                                }
                            }
                            GradeCounts[outtemp1, iTerms - 1] += TermFeedBack.Length;
                            Qv2 = TermFeedBack.Length * Convert.ToInt16(dr1["GradePoints"]);
                            GradePoints[outtemp1, iTerms - 1] += Qv2;
                            GradePointsSum += Qv2;
                            strFeedback.Append("</td>");
                            isFirstQ = false;
                            outtemp2 += TermFeedBack.Length;
                        }
                    }
                    outtemp1++;
                }
                strFeedback.Append("<td class='fbcellBorder'>" + GradePointsSum + "</td>");
                dblGrade = 0;

                if (NoOfTerms == 0)
                {
                    // Without terms, the percentage is the question's points over Maxvalue times
                    // NoOfStudents, rounded to a whole number. For 32 points, Maxvalue 4 and 10
                    // students: 32 / 40 * 100 = 80.
                    if (Maxvalue > 0 && NoOfStudents > 0)
                    {
                        dblGrade = (((double)GradePointsSum / (Maxvalue * NoOfStudents)) * 100);

                        dblGrade = Math.Round(dblGrade);
                        dblOverAllGrade += dblGrade;
                    }
                }
                else
                {
                    // With terms, the denominator uses the actual number of responses to this
                    // question instead of NoOfStudents. For 18 points from 6 responses with
                    // Maxvalue 4: 18 / 24 * 100 = 75.
                    if (Maxvalue > 0 && outtemp2 > 0)
                    {
                        dblGrade = ((double)GradePointsSum / (Maxvalue * outtemp2)) * 100;
                        dblGrade = Math.Round(dblGrade);
                        dblOverAllGrade += dblGrade;
                    }
                }
                // The '#.00' format prints a zero percentage as '.00', with no leading digit.
                strFeedback.Append("<td class='fbcellBorder'>" + dblGrade.ToString("#.00") + "</td>");
                isFirstTime = false;
                strFeedback.Append("</tr>");
                count++;
            }
            // Totals row: response counts per grade and term, in the same column order as the
            // header.
            strFeedback.Append("<tr><td colspan='2' class='fbcellBorder' align='right'>Total</td>");
            for (int Qt = 0; Qt < dtGrades.Rows.Count; Qt++)
            {
                if (NoOfTerms > 0)
                {
                    for (int iTerms = 0; iTerms < NoOfTerms; iTerms++)
                    {
                        strFeedback.Append("<td class='fbcellBorder'>" + GradeCounts[Qt, iTerms] + "</td>");
                    }
                }
                else
                {
                    strFeedback.Append("<td class='fbcellBorder'>" + GradeCounts[Qt, 0] + "</td>");
                }
            }
            strFeedback.Append("<td class='fbcellBorder'>&nbsp;</td>");
            strFeedback.Append("<td class='fbcellBorder'>&nbsp;</td>");
            strFeedback.Append("</tr>");

            // Total Points row: points per grade and term, all summed into ObtainedPoints for the
            // last cell.
            strFeedback.Append("<tr class='reportHeading2WithBackground'><td colspan='2' class='cellBorder' align='right'>Total Points</td>");
            for (int Qt = 0; Qt < dtGrades.Rows.Count; Qt++)
            {
                if (NoOfTerms == 0)
                {
                    strFeedback.Append("<td class='headcellBorder'>" + GradePoints[Qt, 0] + "</td>");
                    ObtainedPoints += GradePoints[Qt, 0];
                }
                else
                {
                    for (int iTerms = 0; iTerms < NoOfTerms; iTerms++)
                    {
                        strFeedback.Append("<td class='fbcellBorder'>" + GradePoints[Qt, iTerms] + "</td>");
                        ObtainedPoints += GradePoints[Qt, iTerms];
                    }
                }
            }
            dblGrade = 0;
            // The overall percentage is the plain average of the rounded per-question percentages,
            // rounded again. With no questions this is floating-point 0/0, which gives NaN rather
            // than throwing.
            dblGrade = dblOverAllGrade / dtQuestions.Rows.Count;
            dblGrade = Math.Round(dblGrade);
            strFeedback.Append("<td class='fbcellBorder'>" + ObtainedPoints + "</td>");
            strFeedback.Append("<td align='center' class='headcellBorder'>" + dblGrade.ToString("#.00") + "</td>");
            strFeedback.Append("</tr>");
            strFeedback.Append("</table></td></tr>");

            // The summary appears only when NoOfStudents is positive. It passes the overall
            // percentage to GradeDescription for the grade cell and appends the output of
            // GetGradesTable below it.
            if (NoOfStudents > 0)
            {
                strFeedback.Append("<tr><td>&nbsp;</td></tr>");
                strFeedback.Append("<tr><td valign='top'>");
                strFeedback.Append("<table width='80%' cellpadding='2' cellspacing='0'>");
                strFeedback.Append("<tr>");
                strFeedback.Append("<td align='left' class='fbcellBorder'><b>No.Of Students Posted</b></td>");
                strFeedback.Append("<td align='center' class='fbcellBorder'><b>" + NoOfStudents + "</b></td>");
                strFeedback.Append("</tr>");
                strFeedback.Append("<tr>");
                strFeedback.Append("<td align='left' class='fbcellBorder'><b>Total Percentage Awarded to The Faculty</b></td>");
                strFeedback.Append("<td align='center' class='fbcellBorder'><b>" + dblGrade.ToString("#.00") + "</b></td>");
                strFeedback.Append("</tr>");
                strFeedback.Append("<tr>");
                strFeedback.Append("<td align='left' class='fbcellBorder'><b>Grade of Faculty</b></td>");
                strFeedback.Append("<td align='center' class='cellBorder'><span class='reportHeading2'>" + GradeDescription(dblGrade) + "</span></td>");
                strFeedback.Append("</tr>");
                strFeedback.Append("<tr><td colspan='2'>&nbsp;</td></tr>");
                strFeedback.Append("<tr><td colspan='2' valign='top' align='center'>" + GetGradesTable() + "</td></tr>");
                strFeedback.Append("<tr><td align='left' style='font-family:Verdana;font-size:10px'>Formula:&nbsp;");
                strFeedback.Append("Total Obtained Points/(Max Points(i.Excellent-4) * No.Of.Students * NoOfQuestions)"); 
                strFeedback.Append("</td></tr>");
                strFeedback.Append("</table>");
                strFeedback.Append("</td></tr>");
            }
            strFeedback.Append("</table>");
        }
        else
        {
            strFeedback.Append("<span class='style24'>Sorry, database error..</span>");
        }
        return strFeedback.ToString();
    }
}
