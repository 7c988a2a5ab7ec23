/*
 * Keeps college details and SMS gateway settings in static properties, and provides helpers for
 * date text, DES and shift-based string encryption, HTML report headers and buttons, and student
 * ranking. The static values live once per application, so every request reads whatever was last
 * assigned. The report header builders read them, and all of those except JNTUReportHead take
 * their logo URL from GetImagePath. Ranking is the one instance workflow: ShowStudentsRank loads
 * marks through CAPAdminDAL and calls GetRankByGrade to order tied students, and the two pass that
 * order through the dtTempRank field.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NsCAPDAL;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public partial class General
{
    /// <summary>
    /// These static fields back the static properties below, so one value is shared by every caller
    /// in the application domain until it is assigned again.
    /// </summary>
    private static string _collegeName;
    private static string _collegeAddress;
    private static string _collegeCode;
    private static string _collegePhone;
    private static string _collegeShortName;
    private static string _principal;
    private static string _collegePlace;
    private static string _acadamicYear;
    private static string _societyName;
    private static string _village;
    private static string _district;
    private static string _universityPlace;
    private static string _approvedBy;
    private static string _affiliated;
    /// <summary>
    /// The SMS gateway settings are only stored and returned by this class. Nothing here reads them
    /// to build a request.
    /// </summary>
    private static string _smsurl;
    private static string _uidparamname;
    private static string _uidparamvalue;
    private static string _pwdparamname;
    private static string _pwdparamvalue;
    private static string _sidparamname;
    private static string _sidparamvalue;
    private static string _mobileparamname;
    private static string _msgparamname;
    private static string _otherparams;
    private static string _balancelink;
    /// <summary>
    /// FeedbackMaxPoints starts at 0 until a caller assigns it.
    /// </summary>
    private static int _feedbackmaxpoints;
    /// <summary>
    /// Working table for ShowStudentsRank and GetRankByGrade. The recursion appends tie-broken roll
    /// numbers to it, so both methods must run on the same instance, and ShowStudentsRank must
    /// create the table before the first call.
    /// </summary>
    DataTable dtTempRank;
    /// <summary>
    /// ToProperCase copies cuInfo's TextInfo into txtInfo on each call, so cuInfo must be assigned
    /// before that method is used.
    /// </summary>
    static CultureInfo cuInfo;
    static TextInfo txtInfo;
    CAPAdminDAL objDal;
    CAPEmpDAL  objEmp;
    public static int attendancecolindex;

    public General()
	{
	}

    #region Properties
    public static string CollegeName
    {
        get { return _collegeName; }
        set { _collegeName = value; }
    }

    public static string CollegeAddress
    {
        get { return _collegeAddress; }
        set { _collegeAddress = value; }
    }

    public static string CollegeCode
    {
        get { return _collegeCode; }
        set { _collegeCode = value; }
    }

    public static string CollegePhoneNo
    {
        get { return _collegePhone; }
        set { _collegePhone = value; }
    }

    public static string CollegeShortName
    {
        get { return _collegeShortName; }
        set { _collegeShortName = value; }
    }

    public static string PrincipalName
    {
        get { return _principal; }
        set { _principal = value; }
    }

    public static string CollegePlace
    {
        get { return _collegePlace; }
        set { _collegePlace = value; }
    }

    public static string AcadamicYear
    {
        get { return _acadamicYear; }
        set { _acadamicYear = value; }
    }

    public static string SocietyName
    {
        get { return _societyName; }
        set { _societyName = value; }
    }

    public static string UniversityPlace
    {
        get { return _universityPlace; }
        set { _universityPlace= value; }
    }

    public static string ApprovedBy
    {
        get { return _approvedBy; }
        set { _approvedBy= value; }
    }

    public static string AffiliatedTo
    {
        get { return _affiliated; }
        set { _affiliated = value; }
    }

    public static string Village
    {
        get { return _village; }
        set { _village = value; }
    }

    public static string District
    {
        get { return _district; }
        set { _district = value; }
    }

    public static string SMSUrl
    {
        get { return _smsurl; }
        set { _smsurl = value; }
    }

    public static string UserIdParamName
    {
        get { return _uidparamname; }
        set { _uidparamname = value; }
    }

    public static string UserIdParamValue
    {
        get { return _uidparamvalue; }
        set { _uidparamvalue = value; }
    }

    public static string PasswordParamName
    {
        get { return _pwdparamname; }
        set { _pwdparamname = value; }
    }

    public static string PasswordParamValue
    {
        get { return _pwdparamvalue; }
        set { _pwdparamvalue = value; }
    }

    public static string SenderIdParamName
    {
        get { return _sidparamname; }
        set { _sidparamname = value; }
    }

    public static string SenderIdParamValue
    {
        get { return _sidparamvalue; }
        set { _sidparamvalue = value; }
    }

    public static string MobileParamName
    {
        get { return _mobileparamname; }
        set { _mobileparamname = value; }
    }

    public static string MessageParamName
    {
        get { return _msgparamname; }
        set { _msgparamname = value; }
    }

    public static string SMSOtherParameters
    {
        get { return _otherparams; }
        set { _otherparams = value; }
    }

    public static string SMSBalanceLink
    {
        get { return _balancelink; }
        set { _balancelink = value; }
    }


    #endregion


    #region Methods

    /// <summary>
    /// Reads the "CAPCon" entry from the connection strings section. If the entry is missing, the
    /// indexer yields null and ToString throws a NullReferenceException.
    /// </summary>
    public static string GetConnectionString()
    {
        return ConfigurationManager.ConnectionStrings["CAPCon"].ToString();
    }

    public static int FeedbackMaxPoints
    {
        get { return _feedbackmaxpoints; }
        set { _feedbackmaxpoints = value; }
    }

    /// <summary>
    /// Accepts day, month and year split by '-', '/' or '.'. It returns the date with a two-digit
    /// day, an abbreviated month name from the current culture and a four-digit year. Input that
    /// does not split into three parts returns an empty string. Non-numeric parts or an impossible
    /// date throw instead.
    /// </summary>
    public static string DateConversion(string SelectedDate)
    {
        string date=string.Empty;
        // Mixed separators are allowed, because any of the three characters splits. For example,
        // "5/3-2021" still gives three parts.
        string[] strDate = SelectedDate.Split(new char[3] { '-', '/', '.' });
        if (strDate.Length == 3)
        {
            // Cuts the year to its first four characters so a trailing time is dropped. For
            // example, "2021 10:30" becomes "2021".
            if (strDate[2].Length > 4)
            {
                strDate[2] = strDate[2].Substring(0, 4);
            }
            // Parts are read as day, month, year, so "5/3/2021" becomes 5 March 2021 and formats
            // as "05-Mar-2021".
            DateTime dt = new DateTime(int.Parse(strDate[2]), int.Parse(strDate[1]), int.Parse(strDate[0]));
            date = dt.ToString("dd-MMM-yyyy");
        }
        return date;
    }

    public static List<string> MonthsList()
    {
        // "Select" sits at index 0 so each month's index in the list equals its month number, e.g.
        // index 3 is "Mar".
        List<string> lstMonths = new List<string>();
        lstMonths.Add("Select");
        lstMonths.Add("Jan");
        lstMonths.Add("Feb");
        lstMonths.Add("Mar");
        lstMonths.Add("Apr");
        lstMonths.Add("May");
        lstMonths.Add("Jun");
        lstMonths.Add("Jul");
        lstMonths.Add("Aug");
        lstMonths.Add("Sep");
        lstMonths.Add("Oct");
        lstMonths.Add("Nov");
        lstMonths.Add("Dec");
        return lstMonths;
    }

    /// <summary>
    /// Maps 1 to 6 onto "Mon" through "Sat". Any other value, including 0 and 7, falls through the
    /// switch and returns an empty string.
    /// </summary>
    public static string GetDay(int dayId)
    {
        string strDay=string.Empty ;
        switch (dayId)
        {
            case 1:
                strDay = "Mon";
                break;
            case 2:
                strDay = "Tue";
                break;
            case 3:
                strDay = "Wed";
                break;
            case 4:
                strDay = "Thu";
                break;
            case 5:
                strDay = "Fri";
                break;
            case 6:
                strDay = "Sat";
                break;
        }
        return strDay;
    }

    public static string DecryptFromBase64String(string strToDecrypt)
    {
        string strKey = ConfigurationManager.AppSettings["EncryptionKey"];
        // strToDecrypt.Length is read before the try block, so a null input throws here instead of
        // returning an empty string.
        byte[] inputByteArray = new byte[strToDecrypt.Length];
        byte[] key = new byte[0];
        byte[] myCheck = { 8, 18, 7, 5, 1, 12, 7, 8 };
        try
        {
            // The key is the UTF-8 bytes of the configured setting. DES takes only an 8-byte key,
            // so any other length, or a missing setting, throws and lands in the catch.
            key = System.Text.Encoding.UTF8.GetBytes(strKey);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            inputByteArray = Convert.FromBase64String(strToDecrypt);
            MemoryStream ms = new MemoryStream();
            // The decryptor writes into the memory stream. Bytes pushed through cs come out as
            // plaintext in ms.
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, myCheck), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock processes the last block and checks and removes the padding. Without
            // it, ms would lack the final block of text.
            cs.FlushFinalBlock();
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            return encoding.GetString(ms.ToArray());
        }
        catch
        {
            // Every failure returns an empty string, whether from bad Base64, a wrong key or bad
            // padding, so callers cannot tell an error from an empty plaintext.
            return "";
        }
    }

    /// <summary>
    /// Reverse of DecryptFromBase64String(string). It UTF-8 encodes the text, DES-encrypts it with
    /// the configured key and the same fixed initialization vector, and returns Base64. Output from
    /// here decrypts only with that same key and vector.
    /// </summary>
    public static string EncryptFromBase64String(string strToEncrypt)
    {
        try
        {
            string strKey = ConfigurationManager.AppSettings["EncryptionKey"];
            byte[] key = new byte[0];
            byte[] myCheck = { 8, 18, 7, 5, 1, 12, 7, 8 };
            key = System.Text.Encoding.UTF8.GetBytes(strKey);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, myCheck), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }
        catch (Exception ex)
        {
            // On any exception, the exception's message text is returned in place of the Base64
            // ciphertext.
            return ex.Message;
        }
    }

    /// <summary>
    /// Same steps as DecryptFromBase64String(string), except that the caller supplies the key
    /// string. Its UTF-8 bytes must total 8 for DES, or the result is an empty string.
    /// </summary>
    public static string DecryptFromBase64String(string strToDecrypt, string key)
    {
        byte[] inputByteArray = new byte[strToDecrypt.Length];
        byte[] tempkey = new byte[0];
        byte[] myCheck = { 8, 18, 7, 5, 1, 12, 7, 8 };
        try
        {
            tempkey = System.Text.Encoding.UTF8.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            inputByteArray = Convert.FromBase64String(strToDecrypt);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(tempkey, myCheck), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            return encoding.GetString(ms.ToArray());
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Counterpart of DecryptFromBase64String(string, string). Text encrypted here round-trips only
    /// when the same key string is passed to that method.
    /// </summary>
    public static string EncryptFromBase64String(string strToEncrypt, string key)
    {
        try
        {

            byte[] tempkey = new byte[0];
            byte[] myCheck = { 8, 18, 7, 5, 1, 12, 7, 8 };
            tempkey = System.Text.Encoding.UTF8.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(tempkey, myCheck), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }

    /// <summary>
    /// Adds a repeating six-value key to each character code, modulo 256, and writes each result as
    /// two uppercase hex digits, so the output is twice the input length. For example, 'A' (65) at
    /// position 0 gets +11, which gives 76 and "4C".
    /// </summary>
    private string EncryptNew(string Source)
    {
        try
        {
            #region "Local Variables"
            string EncryptString = null;
            string WorkString = null;
            ArrayList Key = new ArrayList();
            int Position = 0;
            int WorkAsc = 0;
            int Swap = 0;
            #endregion
            Key.Insert(0, 11);
            Key.Insert(1, 22);
            Key.Insert(2, 33);
            Key.Insert(3, 44);
            Key.Insert(4, 55);
            Key.Insert(5, 66);

            EncryptString = "";
            for (Position = 0; Position <= Source.Length - 1; Position++)
            {
                WorkString = Source.Substring(Position, 1);
                // ASCII encoding turns any character above 127 into '?', so such characters do not
                // round-trip through DecryptNew.
                WorkAsc = System.Text.Encoding.ASCII.GetBytes(WorkString)[0];

                // The key value cycles with the position. Position 7 uses index 7 % 6 = 1, so it
                // adds 22.
                Swap = Position % Key.Count;
                Swap = WorkAsc + System.Convert.ToInt32(Key[Swap]);
                Swap %= 256;
                EncryptString = EncryptString + Swap.ToString("X2");
            }
            return EncryptString;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Reverses EncryptNew by reading two hex digits at a time and subtracting the same cycling
    /// key. The input must have an even length, or the second Substring throws and the exception is
    /// rethrown.
    /// </summary>
    private string DecryptNew(string Source)
    {
        try
        {
            #region "Local Variables"
            System.Collections.ArrayList Key = new System.Collections.ArrayList();
            int Position = 0;
            int Swap = 0;
            int WorkAscii = 0;
            string EncryptString = null;
            string WorkString = null;
            string Number2 = null;
            string DecryptString = null;
            #endregion
            Key.Insert(0, 11);
            Key.Insert(1, 22);
            Key.Insert(2, 33);
            Key.Insert(3, 44);
            Key.Insert(4, 55);
            Key.Insert(5, 66);
            EncryptString = "";

            for (Position = 0; Position <= Source.Length - 1; Position += 2)
            {
                WorkString = Source.Substring(Position, 1);
                Number2 = Source.Substring(Position + 1, 1);
                // Combines the high and low hex digits. For example, "4C" gives 4*16 + 12 = 76.
                WorkAscii = (System.Int32.Parse(WorkString, System.Globalization.NumberStyles.HexNumber) * 16) + System.Convert.ToInt32(System.Int32.Parse(Number2, System.Globalization.NumberStyles.HexNumber));
                Swap = Position / 2 % Key.Count;
                // Adding 256 before the modulo keeps the result non-negative when the key exceeds
                // the byte. For "4C" at position 0, 76 - 11 + 256 = 321, and 321 % 256 = 65, which
                // is 'A'.
                Swap = WorkAscii - System.Convert.ToInt32(Key[Swap]) + 256;
                Swap %= 256;
                DecryptString = System.Convert.ToChar(Swap).ToString();
                EncryptString = EncryptString + DecryptString;
            }
            return EncryptString;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Returns a fixed id. Nothing is read from configuration or the data layer.
    /// </summary>
    public static int GetAdminDepartmentId()
    {

        return 200;
    }

    /// <summary>
    /// Builds a table of roll number, total and rank. Students are ranked in the row order of the
    /// totals table, and each tie is ordered by GetRankByGrade, so tied students get consecutive,
    /// distinct ranks instead of a shared one.
    /// </summary>
    public DataTable ShowStudentsRank(int CourseId, int BranchId, int SemesterId, int Section, int ExamId)
    {
        DataTable dtRank = new DataTable();
        CAPAdminDAL objDal = new CAPAdminDAL();
        dtRank.Columns.Add("RollNo", System.Type.GetType("System.String"));
        dtRank.Columns.Add("TotalMarks", System.Type.GetType("System.Int16"));
        dtRank.Columns.Add("Rank", System.Type.GetType("System.Int16"));
        DataSet dsMarks = objDal.GenerateStudentRank(CourseId, BranchId, SemesterId, Section, ExamId);
        // Only a four-table result is ranked. Table 1 holds per-student subject marks, table 2
        // holds totals and table 3 holds subjects. Any other result returns the empty table with
        // its three columns.
        if (dsMarks != null && dsMarks.Tables.Count == 4)
        {
            dtTempRank = new DataTable();
            dtTempRank.Columns.Add("RollNo", System.Type.GetType("System.String"));
            DataTable dtStudents = dsMarks.Tables[1];
            DataTable dtTotalmarks = dsMarks.Tables[2];
            DataTable dtSubjects = dsMarks.Tables[3];
            int Count = dtStudents.Rows.Count;
            // The loop has no increment. Each branch advances index once per row it writes, and
            // table 2 is expected to have at least as many rows as table 1.
            for (int index = 0; index < Count; )
            {
                DataRow dr = null;
                DataRow dr2 = dtTotalmarks.Rows[index];
                // Finds every student sharing this total. Because index then jumps by the size of
                // the group, tied rows must be next to each other in table 2.
                DataRow[] drTotalmarks = dtTotalmarks.Select("TotalMarks=" + dr2["TotalMarks"].ToString());
                if (drTotalmarks.Length > 1)
                {
                    DataTable dtTmpAttd = new DataTable();
                    dtTmpAttd.Columns.Add("RollNo");
                    dtTmpAttd.Columns.Add("TotalMarks");
                    foreach (DataRow drRank in drTotalmarks)
                    {
                        // Copies the first two columns by position, so table 2 must list the roll
                        // number and the total first.
                        object[] drTmp = { drRank[0], drRank[1] };
                        dtTmpAttd.LoadDataRow(drTmp, true);
                    }
                    // Clears the previous tie's results, because GetRankByGrade only appends to
                    // dtTempRank.
                    dtTempRank.Rows.Clear();
                    GetRankByGrade(dtTmpAttd, dtStudents, dtSubjects);
                    if (dtTempRank.Rows.Count > 0)
                    {
                        foreach (DataRow drTmpRank in dtTempRank.Rows)
                        {
                            dr = dtRank.NewRow();
                            dr["RollNo"] = drTmpRank["RollNo"].ToString();
                            dr["TotalMarks"] = dr2["TotalMarks"].ToString();
                            // Ranks follow the running index. For totals 90, 85, 85 and 80, the
                            // ranks are 1, then 2 and 3 for the tie in tie-break order, then 4.
                            dr["Rank"] = index + 1;
                            dtRank.Rows.Add(dr);
                            index++;
                        }
                    }
                    else
                    {
                        // If the tie-breaker added nothing, the tied students keep the order
                        // returned by Select.
                        foreach (DataRow drRank in dtTmpAttd.Rows)
                        {
                            dr = dtRank.NewRow();
                            dr["RollNo"] = drRank["RollNo"].ToString();
                            dr["TotalMarks"] = dr2["TotalMarks"].ToString();
                            dr["Rank"] = index + 1;
                            dtRank.Rows.Add(dr);
                            index++;
                        }
                    }
                }
                else
                {
                    dr = dtRank.NewRow();
                    dr["RollNo"] = dr2["RollNo"].ToString();
                    dr["TotalMarks"] = dr2["TotalMarks"].ToString();
                    dr["Rank"] = index + 1;
                    dtRank.Rows.Add(dr);
                    index++;
                }
            }
        }
        return dtRank;
    }

    /// <summary>
    /// Orders tied students into dtTempRank one at a time. Subject by subject, it compares each
    /// student's mark with the previous student's. At the first adjacent pair that differs, it
    /// appends the higher of the pair, removes that row from dtMarks and recurses on the rest. If
    /// no subject separates anyone, the rest are appended in their current order. It always returns
    /// an empty string, and it consumes rows from dtMarks.
    /// </summary>
    private string GetRankByGrade(DataTable dtMarks, DataTable dtStudents, DataTable dtSubjects)
    {

        int intCgpa = 0, intStdCgpa = 0;
        string strRollNo = "", strStdRollNo = "";
        DataRow drMarkRank = null;
        foreach (DataRow dr in dtSubjects.Rows)
        {
            intCgpa = 0;
            intStdCgpa = 0;
            strRollNo = "";
            strStdRollNo = "";
            drMarkRank = null;
            foreach (DataRow drMarks in dtMarks.Rows)
            {
                strStdRollNo = drMarks["RollNo"].ToString();
                intStdCgpa = 0;
                // A roll number missing from dtStudents, or a null mark in the subject column,
                // counts as 0.
                DataRow[] drCgpa = dtStudents.Select("RollNo='" + strStdRollNo + "'");
                // Each subject row's ShortForm value names a column in the students table that
                // holds that subject's mark.
                if (drCgpa.Length > 0 && drCgpa[0][dr["ShortForm"].ToString()] != System.DBNull.Value)
                {
                    intStdCgpa = Convert.ToInt16(drCgpa[0][dr["ShortForm"].ToString()]);
                }
                // The first student in a pass has no predecessor, so it is only remembered for the
                // next comparison.
                if (strRollNo != "")
                {
                    DataRow drTmp = null;

                    // The previous student scored higher, so the previous student is appended. For
                    // marks 7 then 5, the first student goes next in the order.
                    if (intCgpa > intStdCgpa)
                    {
                        drTmp = dtTempRank.NewRow();
                        drTmp["RollNo"] = strRollNo;
                        dtTempRank.Rows.Add(drTmp);
                        // Removing a row during the foreach is followed directly by a recursive
                        // call or by appending the last remaining row, and then the method
                        // returns. The enumeration never resumes after the collection changes.
                        dtMarks.Rows.Remove(drMarkRank);
                        if (dtMarks.Rows.Count > 1)
                        {
                            GetRankByGrade(dtMarks, dtStudents, dtSubjects);
                        }
                        else
                        {
                            drTmp = dtTempRank.NewRow();
                            drTmp["RollNo"] = dtMarks.Rows[0]["RollNo"];
                            dtTempRank.Rows.Add(drTmp);
                        }
                        return "";
                    }
                    else if (intCgpa < intStdCgpa)
                    {
                        drTmp = dtTempRank.NewRow();
                        drTmp["RollNo"] = strStdRollNo;
                        dtTempRank.Rows.Add(drTmp);
                        dtMarks.Rows.Remove(drMarks);
                        if (dtMarks.Rows.Count > 1)
                        {
                            GetRankByGrade(dtMarks, dtStudents, dtSubjects);
                        }
                        else
                        {
                            drTmp = dtTempRank.NewRow();
                            drTmp["RollNo"] = dtMarks.Rows[0]["RollNo"];
                            dtTempRank.Rows.Add(drTmp);
                        }
                        return "";
                    }

                }
                strRollNo = strStdRollNo;
                intCgpa = intStdCgpa;
                drMarkRank = drMarks;
            }
        }
        // Reached only when every subject leaves all the remaining students equal. They are
        // appended in dtMarks order.
        foreach (DataRow drLeft in dtMarks.Rows)
        {
            DataRow drTmp = dtTempRank.NewRow();
            drTmp["RollNo"] = drLeft["RollNo"];
            dtTempRank.Rows.Add(drTmp);
        }
        return "";
    }
    #endregion
    /// <summary>
    /// Builds an absolute http URL from the request's Host header and application path, so it needs
    /// a current HttpContext.
    /// </summary>
    public static string GetImagePath(string ImageDirectoryName, string ImageName)
    {
        return "http://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + HttpContext.Current.Request.ApplicationPath + "/"
            + ImageDirectoryName + "/" + ImageName;
    }

    /// <summary>
    /// The table holds the logo, the heading and label/value pairs. Pairs are laid out two per row
    /// across four columns. arrData must be at least as long as arrSubHead, and both are written
    /// into the markup as given.
    /// </summary>
    public static string ReportHead(string ReportHead, string[] arrSubHead, string[] arrData)
    {
        StringBuilder sbReportHeader = new StringBuilder();
        sbReportHeader.Append("<center><table cellspacing='0' cellpadding='2'>");
        sbReportHeader.Append("<tr>");
        sbReportHeader.Append("<td valign='top'><img src='" + GetImagePath("collegeimages", "reporthead.png") + "' border='0' width='740'/></td>");
        sbReportHeader.Append("</tr>");

        sbReportHeader.Append("<tr>");
        sbReportHeader.Append("<td valign='top'><table width='100%' cellspacing='0' cellpadding='2'>");
        sbReportHeader.Append("<tr><td style='width:20%'></td><td style='width:30%'></td><td style='width:20%'></td><td style='width:30%'></td></tr>");
        sbReportHeader.Append("<tr><td colspan='4' class='reportHeading1' align='center'>" + ReportHead + "</td></tr>");
        int len = arrSubHead.Length;
        // With no sub-heads, no pair rows are written. With exactly one, it goes to the
        // single-cell branch below.
        if (len > 1)
        {
            sbReportHeader.Append("<tr>");
            int count2 = 0;
            bool close = false;
            for (int i = 0; i < len; i++)
            {
                if (close)
                {
                    sbReportHeader.Append("<tr>");
                }
                // Pairs whose value is an empty string are skipped and take no cell space.
                if (arrData[i] != "")
                {
                    sbReportHeader.Append("<td align='right' class='reportHeading2'>" + arrSubHead[i] + " :</td><td align='left' class='reportData1'>" + arrData[i] + "</td>");
                    count2 += 2;
                    // count2 counts columns. After two pairs it reaches 4, closes the row and sets
                    // close so the next pass opens a new row. With three filled pairs, row 1 holds
                    // pairs 1 and 2, row 2 holds pair 3, and the final check closes row 2.
                    if (count2 >= 4)
                    {
                        count2 = 0;
                        sbReportHeader.Append("</tr>");
                        close = true;
                    }
                    else
                    {
                        close = false;
                    }
                }
            }
            if (!close)
            {
                sbReportHeader.Append("</tr>");
            }
        }
        else if (len == 1)
        {
            // A single pair becomes one bold label and its value in a cell spanning all four
            // columns.
            sbReportHeader.Append("<td class='reportHeading1' colspan='4'><b>" + arrSubHead[0] + " : </b>" + arrData[0] + "</td>");
        }
        sbReportHeader.Append("<tr><td colspan='4'>&nbsp;</td></tr>");
        sbReportHeader.Append("</table></td></tr>");
        sbReportHeader.Append("</table></center>");
        return sbReportHeader.ToString();
    }

    /// <summary>
    /// Writes the logo row and one centered heading row.
    /// </summary>
    public static string ReportHead(string ReportHead)
    {
        StringBuilder sbReportHeader = new StringBuilder();
        sbReportHeader.Append("<center><table  cellspacing='0' cellpadding='2'>");
        sbReportHeader.Append("<tr><td valign='top'><img src='" + GetImagePath("collegeimages", "reporthead.png") + "' border='0' width='740' /></td></tr>");
        sbReportHeader.Append("<tr><td class='reportHeading1' align='center'>" + ReportHead + "</td></tr>");
        sbReportHeader.Append("</table></center>");
        return sbReportHeader.ToString();
    }

    /// <summary>
    /// Writes only the logo row in a full-width table.
    /// </summary>
    public static string ReportHead()
    {
        StringBuilder sbReportHeader = new StringBuilder();
        sbReportHeader.Append("<center>");
        sbReportHeader.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
        sbReportHeader.Append("<tr>");
        sbReportHeader.Append("<td valign='top'><img src='" + GetImagePath("collegeimages", "reporthead.png") + "' border='0' width='740'/></td>");
        sbReportHeader.Append("</tr>");
        sbReportHeader.Append("</table></center>");
        return sbReportHeader.ToString();
    }

    /// <summary>
    /// Fills the university line and the college name, place and code from the static properties,
    /// so those must be assigned first. This header uses no logo image.
    /// </summary>
    public static string JNTUReportHead()
    {
        StringBuilder sbJNTUHeading = new StringBuilder();
        sbJNTUHeading.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
        sbJNTUHeading.Append("<tr><td class='reportHeading1' colspan='2'>Jawaharlal Nehru Technological University, " + UniversityPlace+"</td></tr>");

        sbJNTUHeading.Append("<tr>");
        sbJNTUHeading.Append("<td styiel='width:80%' class='cellBorder'>");
        sbJNTUHeading.Append("<span class='reportHeading2'>Name of the college</span><br/>");
        sbJNTUHeading.Append("<span class='reportHeading1'>"+CollegeName+"::&nbsp;"+CollegePlace+"</span>");
        sbJNTUHeading.Append("</td>");
        sbJNTUHeading.Append("<td class='cellBorder'><span class='reportHeading2'>College Code</span>" +
                            "<br/><span class='reportHeading2'>" + CollegeCode + "</span></td>");
        sbJNTUHeading.Append("</tr>");

        sbJNTUHeading.Append("</table>");

        return sbJNTUHeading.ToString();
    }

    public static string ReportHeadWithoutCode(string ReportHead)
    {
        StringBuilder sbJNTUHeading = new StringBuilder();
        sbJNTUHeading.Append("<center><table width='100%' cellspacing='0' cellpadding='2'>");
        sbJNTUHeading.Append("<tr><td valign='top'><img src='" + GetImagePath("collegeimages", "reporthead.png") + "' border='0' width='740'/></td></tr>");
        // An empty heading leaves only the logo row.
        if (ReportHead != string.Empty)
        {
            sbJNTUHeading.Append("<tr><td class='reportHeading1'>" + ReportHead + "</td></tr>");
        }
        sbJNTUHeading.Append("</table></center>");

        return sbJNTUHeading.ToString();
    }

    /// <summary>
    /// Returns the roll number as underlined text. Clicking it opens studentprofile.aspx for that
    /// roll number in a popup window named SProfile, so repeated clicks reuse the same window. The
    /// roll number goes into both the query string and the markup as given.
    /// </summary>
    public static string AppendProfileLink(string RollNo)
    {
        return "<u><span class='spanLink' onclick=\"window.open(\'studentprofile.aspx?rollno="
            + RollNo + "\',\'SProfile\',\'width=800,height=500,location=no,scrollbars=yes,toolbars=no\')\"  " +
            "title='view profile'>" + RollNo + "</span></u>";
    }

    /// <summary>
    /// Same link, but the page path goes up one folder into Academics, for pages that sit in a
    /// sibling folder.
    /// </summary>
    public static string AppendProfileLink(string RollNo, bool IsinOtherModule)
    {
        return "<u><span class='spanLink' onclick=\"window.open(\'../Academics/studentprofile.aspx?rollno="
            + RollNo + "\',\'SProfile\',\'width=800,height=500,locatio=no,scrollbars=yes,toolbars=no\')\"   " +
            "title='view profile'>" + RollNo + "</span></u>";
    }

    /// <summary>
    /// Title-cases each word using the culture held in cuInfo.
    /// </summary>
    public static string ToProperCase(string SourceString)
    {
        txtInfo = cuInfo.TextInfo;
        return txtInfo.ToTitleCase(SourceString);
    }

    /// <summary>
    /// Passes any string that Convert.ToInt32 accepts. "42", " 42 " and null (which converts to 0)
    /// return true. "12.5" and values beyond the Int32 range return false.
    /// </summary>
    public static bool IsNumber(string SourceString)
    {
        try
        {
            System.Convert.ToInt32(SourceString);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Same steps as EncryptFromBase64String(string, string), except that the initialization vector
    /// passed is a four-byte array. Any exception's message is returned in place of the Base64
    /// text.
    /// </summary>
    public static string GenerateLock(string strToEncrypt, string key)
    {
        try
        {
            byte[] tempkey = new byte[0];
            byte[] myCheck = { 8, 18, 7, 5 };
            tempkey = System.Text.Encoding.UTF8.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(tempkey, myCheck), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }
    #region ShowReports
    /// <summary>
    /// The Print button is rendered disabled when AllowPrint is false. The Export button passes
    /// itself to ExportToExcel. A Cancel button is added only when CancelMethod is non-empty, and
    /// its text is used as the onclick script.
    /// </summary>
    public static string AppendUtilityButtons(bool AllowPrint, string CancelMethod)
    {
        StringBuilder sbReportOptions = new StringBuilder();
        sbReportOptions.Append("<div style='float:left'><input type='button' value='Print' onclick='PrintReport()' class='buttonStyle' " + (AllowPrint ? "" : "disabled='disabled'") + "/></div>");
        sbReportOptions.Append("<div style='float:left'><input type='button' value='Export' onclick='ExportToExcel(this)' class='buttonStyle'/></div>");
       if (CancelMethod != "")
        {
            sbReportOptions.Append("<div style='float:left'><input type='button' value='Cancel' onclick=\"" + CancelMethod + "\" class='buttonStyle'/></div>");
        }
        return sbReportOptions.ToString();
    }

    /// <summary>
    /// Differs from the two-argument overload only in calling ExportToExcel with no argument.
    /// </summary>
    public static string AppendUtilityButtons(bool AllowPrint, string CancelMethod, bool IsForAttendanceReports)
    {
        StringBuilder sbReportOptions = new StringBuilder();
        sbReportOptions.Append("<div style='float:left'><input type='button' value='Print' onclick='PrintReport()' class='buttonStyle' " + (AllowPrint ? "" : "disabled='disabled'") + "/></div>");
        sbReportOptions.Append("<div style='float:left'><input type='button' value='Export' onclick='ExportToExcel()' class='buttonStyle'/></div>");
        if (CancelMethod != "")
        {
            sbReportOptions.Append("<div style='float:left'><input type='button' value='Cancel' onclick=\"" + CancelMethod + "\" class='buttonStyle'/></div>");
        }
        return sbReportOptions.ToString();
    }

    /// <summary>
    /// Prints and exports the element with the given id through PrintReportNew and ExportToExcel.
    /// It starts with a line break and has no Cancel button.
    /// </summary>
    public static string AppendUtilityButtons(string ReportTableId)
    {
        StringBuilder sbReportOptions = new StringBuilder();
        sbReportOptions.Append("<br/><div style='float:left'><input type='button' value='Print' onclick=\"PrintReportNew('" + ReportTableId + "')\" class='buttonStyle' /></div>");
        sbReportOptions.Append("<div style='float:left'><input type='button' value='Export' onclick=\"ExportToExcel('" + ReportTableId + "')\" class='buttonStyle'/></div>");
        return sbReportOptions.ToString();
    }
    #endregion

    /// <summary>
    /// Prepends a row with id 0 named "Main Library" to the department list, so it is listed first
    /// when the table is bound. The table from GetDepartments must have DepartmentId and
    /// DepartmentName columns.
    /// </summary>
    public DataTable GetLibBudgetArea()
    {
        CAPAdminDAL objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetDepartments(0);
        DataRow dr = dt.NewRow();
        dr["DepartmentId"] = "0";
        dr["DepartmentName"] = "Main Library";
        dt.Rows.InsertAt(dr, 0);
        return dt;
    }
    /// <summary>
    /// Provide the date in string in form of 03/07/1988
    /// it will return the string eg 3 rd July followed by the year in words
    /// </summary>
    /// <param name="SourceDate">pass the date in string format</param>
    /// <returns></returns>
    public static string DateInWords(string SourceDate)
    {
        // An empty input returns an empty string. Otherwise the input must split on '/' into day,
        // month and year, or int.Parse or indexing throws.
        string sDay = "";
        if (SourceDate != "")
        {
            string[] sDateSet = SourceDate.Split('/');
            int day = int.Parse(sDateSet[0]);
            int month = int.Parse(sDateSet[1]);
            int year = int.Parse(sDateSet[2]);
            // Days 1 to 3 and 4 to 20 are handled directly, because 11, 12 and 13 take "th" even
            // though they end in 1, 2 and 3.
            if (day == 1) sDay = "1 st ";
            else if (day == 2) sDay = "2 nd ";
            else if (day == 3) sDay = "3 rd ";
            else if (day > 3 && day < 21) sDay = day + " th ";
            else {
                // From 21 up, the last digit picks the suffix: 21 gives "21 st ", 22 gives "22 nd
                // ", 23 gives "23 rd ", 24 to 30 give "th", and 31 gives "31 st ".
                int SDay = day % 10;
                if (SDay == 1) sDay = day + " st ";
                else if (SDay == 2) sDay = day + " nd ";
                else if (SDay == 3) sDay = day + " rd ";
                else sDay = day + " th ";
            }

            // The date is built only to get the month name. An impossible date such as 31/02/2020
            // throws here.
            DateTime dt = new DateTime(year, month, day);
            // "MMMM " appends the full month name of the current culture and a trailing space
            // before the year words.
            sDay += dt.ToString("MMMM ");
            AmountInWords.AmountInWords objAmt = new AmountInWords.AmountInWords();
            string tempYear = objAmt.NumToWord(Convert.ToDecimal(year));
            sDay += tempYear;
        }
        return sDay;
    }

    /// <summary>
    /// Provide the date in string format 03/07/1988. It will return the string i.e 
    /// Third July followed by the year in words
    /// </summary>
    /// <param name="SourceDate">pass the date in string format eg 03/07/1988</param>
    /// <param name="IsAllWords">pass as true if you want full date in words</param>
    /// <returns></returns>
    public static string DateInWords(string SourceDate, bool IsAllWords)
    {
        // Same parsing and empty-input rule as DateInWords(string), but the day is written as an
        // ordinal word taken from the dDay table.
        string sDay = "";
        if (SourceDate != "")
        {
            string[] sDateSet = SourceDate.Split('/');
            int day = int.Parse(sDateSet[0]);
            int month = int.Parse(sDateSet[1]);
            int year = int.Parse(sDateSet[2]);
            AmountInWords.AmountInWords objAmt = new AmountInWords.AmountInWords();
            string[] dDay = {"First","Second","Third","Fourth","Fifth","Sixth","Seventh","Eighth","Ninth","Tenth",
                                "Eleventh","Twelth","Thirteenth","Fourteenth","Fifteenth","Sixteenth","Seventeenth","Enghteenth",
                                "Ninenteeth","Twentieth","Twenty-First","Twenty-Second","Twenty-Third","Twenty-Fourth","Twenty-Fifth","Twenty-Sixth","Twenty-Seventh","Twenty-Eighth","Twenty-Ninth","Thirtieth","Thirty-First"};
            // The DateTime is built before the table lookup, so a day outside the month's range
            // throws here rather than as a bad array index.
            DateTime dt = new DateTime(year, month, day);
            // dDay is zero-based, so day 3 reads dDay[2], "Third".
            sDay = dDay[day-1] + " " + dt.ToString("MMMM ");
            string tempYear = objAmt.NumToWord(Convert.ToDecimal(year));
            sDay += tempYear;
        }
        return sDay;
    }

}
