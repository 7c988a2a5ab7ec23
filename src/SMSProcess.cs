/*
 * Sends text messages and e-mails to lists of recipients and returns an HTML fragment that reports
 * the outcome. Three SendSMS overloads push messages through a GSM modem opened with settings from
 * CAPAdminDAL.GetModemData. Three SendSMSByInternet overloads instead call the four-argument
 * SendSMS, which makes one HTTPS request per number built from General settings. Every SMS path
 * fills a DataTable with one row per attempted number and passes it to CAPAdminDAL.SaveSMSLog
 * after the loop. SendMail and SendMailWithAttachment read SMTP settings from the first row of
 * GetSMTPDetails, address one message to all valid recipients and send it over port 587 with SSL.
 */
using System;
using System.Web;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Net.Mail;

using GsmComm.GsmCommunication;
using GsmComm.Interfaces;
using GsmComm.PduConverter;
using System.Text.RegularExpressions;
using NsCAPDAL;

/// <summary>
/// Public SMS and e-mail methods return an HTML or plain string rather than throwing, so callers
/// can insert the result into a page directly.
/// </summary>
public class SMSProcess
{
    /// <summary>
    /// Data access object that each public SMS and mail method replaces with a new instance, so it
    /// holds only the most recent call's instance.
    /// </summary>
    CAPAdminDAL objAdmin;
    /// <summary>
    /// Set only by SendMail; SendMailWithAttachment declares its own local client of the same name
    /// and leaves this field untouched.
    /// </summary>
    SmtpClient smtpClient;

    public SMSProcess()
	{
      
	}
    /// <summary>
    /// Sends the same text to each non-empty number through the GSM modem and returns the status
    /// report. arrRollNo must be at least as long as arrMobileNo because both are read with the
    /// same index. Any failure outside the per-number try, such as a missing roll number, is caught
    /// by the outer catch, and its message is appended after whatever HTML had already been built.
    /// </summary>
    public String SendSMS(String[] arrMobileNo, String[] arrRollNo, String sendMessage)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        // The first three values of this array are passed in order to the GsmCommMain constructor,
        // so the array must hold at least three entries or the constructor line throws.
        int[] arrModemDetails = objAdmin.GetModemData();
        // The short college name is wrapped in asterisks and put in front of the message, so the
        // prefix counts toward the 160-character split below. For example, with the name ABC,
        // "Exam tomorrow" becomes "*ABC* Exam tomorrow".
        sendMessage = "*" + General.CollegeShortName + "* " + sendMessage;
        GsmCommMain comm = null;
        try
        {
            // The modem object is created inside the try so that a bad port setting ends in the
            // outer catch and its message is returned.
            comm = new GsmCommMain(arrModemDetails[0], arrModemDetails[1], arrModemDetails[2]); //gsmcomm object

            // The log table's column names must match what SaveSMSLog reads; SendStatus is a
            // Boolean and DOS holds the send time.
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));

            // The port is opened only if it is not already open; if Open throws, the outer catch
            // reports the exception and the finally block still runs.
            if (!comm.IsOpen())
            {
                comm.Open();
            }
            // Opening is checked a second time, so the report distinguishes a port that could not
            // be opened from a port that opened with no phone answering.
            if (comm.IsOpen())
            {
                // IsConnected checks that a device on the open port responds; without it every
                // send in the loop would fail one by one.
                if (comm.IsConnected())
                {
                    // The report div is written with display:none, so the calling page must reveal
                    // it; the array-message overload writes the same div visible.
                    sb.Append("<div id='tblReport' style='background-color:White;display:none'>");
                    sb.Append(General.ReportHead("SMS SEND STATUS"));
                    sb.Append("<table cellspacing='0' border='1' width='75%'>");
                    sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");

                    // Entries are walked by index; the serial number shown is the array position
                    // plus one, so skipped blanks leave gaps. For example, numbers ["a","","b"]
                    // produce rows numbered 1 and 3.
                    for (int i = 0; i < arrMobileNo.Length; i++)
                    {
                        // Empty numbers are skipped entirely, so they get neither a report row nor
                        // a log row.
                        if (arrMobileNo[i] != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td>" + Convert.ToString(i + 1) + "</td>");
                            sb.Append("<td>" + arrRollNo[i] + "</td><td>" + arrMobileNo[i] + "</td>");

                            DataRow dr = dt.NewRow();
                            dr["Code"] = arrRollNo[i];
                            dr["MobileNo"] = arrMobileNo[i];
                            dr["SendingMessage"] = sendMessage;
                            // Each log row is stamped with its own time from
                            // General.ConvertUTCTimeToIndianTime, so rows in one batch can differ
                            // slightly.
                            dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                            try
                            {
                                string[] arrmessage = new string[2];
                                // Messages over 160 characters go out as two separate messages:
                                // the first 160 characters, then everything after. For example,
                                // 250 characters become 160 + 90; 400 characters become 160 + 240,
                                // because the remainder is not split any further.
                                if (sendMessage.Length > 160)
                                {
                                    arrmessage[0] = sendMessage.Substring(0, 160);
                                    arrmessage[1] = sendMessage.Substring(160);
                                }
                                else
                                {
                                    arrmessage[0] = sendMessage;
                                }
                                // The SmsSubmitPdu is built from the text and the destination
                                // number, and SendMessage transmits it through the open modem
                                // connection.
                                SmsSubmitPdu pdu = new SmsSubmitPdu(arrmessage[0], arrMobileNo[i]);
                                comm.SendMessage(pdu);
                                // The second part is sent only when the split above produced one;
                                // for short messages arrmessage[1] stays null.
                                if (arrmessage[1] != null && arrmessage[1] != "")
                                {
                                    pdu = new SmsSubmitPdu(arrmessage[1], arrMobileNo[i]);
                                    comm.SendMessage(pdu);
                                }
                                sb.Append("<td>Success</td>");
                                // A number counts as sent when no send call threw; if the first
                                // part went out and the second part threw, the row is still marked
                                // as failed.
                                dr["SendStatus"] = true;
                            }
                            catch (Exception ex)
                            {
                                // A failure for one number is recorded in that row and the loop
                                // continues with the next number.
                                sb.Append("<td>Fail(" + ex.Message + ")</td>");
                                dr["SendStatus"] = false;
                            }
                            sb.Append("</tr>");
                            dt.Rows.Add(dr);
                        }
                    }
                    sb.Append("</table></div>");
                    // The log is written only when at least one number was attempted; an all-blank
                    // list saves nothing.
                    if (dt.Rows.Count > 0)
                    {
                        // SaveSMSLog returns an empty string when there is nothing to report; any
                        // other text is appended to the HTML.
                        String status = objAdmin.SaveSMSLog(dt);
                        if (status != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td colspan='3'>" + status + "</td></tr>");
                        }
                    }
                }
                else
                {
                    // Reached when the port opened but no phone responded; no table and no log
                    // rows are produced.
                    sb.Append("<span class='style24'>No phone connected !</span>");
                }
            }
            else
            {
                sb.Append("<span class='style24'>Port not opened</span>");
            }
        }
        catch (Exception ex)
        {
            // Errors such as a failed Open or an index beyond the roll-number array end up here,
            // and only the exception text is added.
            sb.Append(ex.Message);
        }
        finally
        {
            // The port is closed whenever it ended up open, so the next call can open it again.
            if ((comm != null) && (comm.IsOpen()))
            {
                comm.Close();
            }
        }

        return sb.ToString();
    }
    /// <summary>
    /// Works like the first modem overload, but takes one message per number from arrMessage at the
    /// same index, so all three arrays must be at least as long as arrMobileNo. The messages are
    /// sent as given, with no college-name prefix.
    /// </summary>
    public String SendSMS(String[] arrMobileNo, String[] arrRollNo, String[] arrMessage)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        int[] arrModemDetails = objAdmin.GetModemData();
        GsmCommMain comm = null;
        try
        {
            comm = new GsmCommMain(arrModemDetails[0], arrModemDetails[1], arrModemDetails[2]); //gsmcomm object

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));

            if (!comm.IsOpen())
            {
                comm.Open();
            }
            if (comm.IsOpen())
            {
                if (comm.IsConnected())
                {
                    // Unlike the other two modem overloads, this report div is written visible.
                    sb.Append("<div id='tblReport' style='background-color:White;'>");
                    sb.Append(General.ReportHead("SMS SEND STATUS"));
                    sb.Append("<table cellspacing='0' border='1' width='75%'>");
                    sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");

                    for (int i = 0; i < arrMobileNo.Length; i++)
                    {
                        if (arrMobileNo[i] != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td>" + Convert.ToString(i + 1) + "</td>");
                            sb.Append("<td>" + arrRollNo[i] + "</td><td>" + arrMobileNo[i] + "</td>");

                            DataRow dr = dt.NewRow();
                            dr["Code"] = arrRollNo[i];
                            dr["MobileNo"] = arrMobileNo[i];
                            // The log stores the full per-recipient text, while the 160-character
                            // split below applies only to what is transmitted.
                            dr["SendingMessage"] = arrMessage[i];
                            dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                            try
                            {
                                string[] arrsendMessage = new string[2];
                                // The same split rule applies to each message separately; for
                                // example, a 170-character entry is sent as 160 + 10 while a
                                // 100-character entry goes out as one message.
                                if (arrMessage[i].Length > 160)
                                {
                                    arrsendMessage[0] = arrMessage[i].Substring(0, 160);
                                    arrsendMessage[1] = arrMessage[i].Substring(160);
                                }
                                else
                                {
                                    arrsendMessage[0] = arrMessage[i];
                                }
                                SmsSubmitPdu pdu = new SmsSubmitPdu(arrsendMessage[0], arrMobileNo[i]);
                                comm.SendMessage(pdu);
                                if (arrsendMessage[1] != null && arrsendMessage[1] != "")
                                {
                                    pdu = new SmsSubmitPdu(arrsendMessage[1], arrMobileNo[i]);
                                    comm.SendMessage(pdu);
                                }
                                sb.Append("<td>Success</td>");
                                dr["SendStatus"] = true;
                            }
                            catch (Exception ex)
                            {
                                sb.Append("<td>Fail(" + ex.Message + ")</td>");
                                dr["SendStatus"] = false;
                            }
                            sb.Append("</tr>");
                            dt.Rows.Add(dr);
                        }
                    }
                    sb.Append("</table></div>");
                    if (dt.Rows.Count > 0)
                    {
                        String status = objAdmin.SaveSMSLog(dt);
                        if (status != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td colspan='3'>" + status + "</td></tr>");
                        }
                    }
                }
                else
                {
                    sb.Append("<span class='style24'>No phone connected !</span>");
                }
            }
            else
            {
                sb.Append("<span class='style24'>Port not opened</span>");
            }
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }
        finally
        {
            if ((comm != null) && (comm.IsOpen()))
            {
                comm.Close();
            }
        }

        return sb.ToString();
    }
    /// <summary>
    /// Modem overload that reads recipients from a DataTable, which must have Code and MobileNo
    /// columns; otherwise reading the first row throws and the outer catch reports it. The same
    /// prefixed text is sent to every row.
    /// </summary>
    public String SendSMS(DataTable DtDetails, String sendMessage)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        int[] arrModemDetails = objAdmin.GetModemData();
        sendMessage = "*" + General.CollegeShortName + "* " + sendMessage;
        GsmCommMain comm = null;
        try
        {
            comm = new GsmCommMain(arrModemDetails[0], arrModemDetails[1], arrModemDetails[2]); //gsmcomm object

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));

            if (!comm.IsOpen())
            {
                comm.Open();
            }
            if (comm.IsOpen())
            {
                if (comm.IsConnected())
                {
                    sb.Append("<div id='tblReport' style='background-color:White;display:none'>");
                    sb.Append(General.ReportHead("SMS SEND STATUS"));
                    sb.Append("<table cellspacing='0' border='1' width='75%'>");
                    sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");

                    int i = 0;
                    // Every input row advances the counter, so rows with an empty MobileNo leave
                    // gaps in the serial numbers, just as the array overloads do.
                    foreach (DataRow dr1 in DtDetails.Rows)
                    {
                        i++;
                        // ToString on a DBNull value gives an empty string, so a null MobileNo is
                        // skipped like a blank one.
                        string Code = dr1["Code"].ToString();
                        string MobileNo = dr1["MobileNo"].ToString();
                        if (MobileNo != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td>" + i + "</td>");
                            sb.Append("<td>" + Code + "</td><td>" + MobileNo + "</td>");

                            DataRow dr = dt.NewRow();
                            dr["Code"] = Code;
                            dr["MobileNo"] = MobileNo;
                            dr["SendingMessage"] = sendMessage;
                            dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                            try
                            {
                                string[] arrmessage = new string[2];
                                if (sendMessage.Length > 160)
                                {
                                    arrmessage[0] = sendMessage.Substring(0, 160);
                                    arrmessage[1] = sendMessage.Substring(160);
                                }
                                else
                                {
                                    arrmessage[0] = sendMessage;
                                }
                                SmsSubmitPdu pdu = new SmsSubmitPdu(arrmessage[0], MobileNo);
                                comm.SendMessage(pdu);
                                if (arrmessage[1] != null && arrmessage[1] != "")
                                {
                                    pdu = new SmsSubmitPdu(arrmessage[1], MobileNo);
                                    comm.SendMessage(pdu);
                                }
                                sb.Append("<td>Success</td>");
                                dr["SendStatus"] = true;
                            }
                            catch (Exception ex)
                            {
                                sb.Append("<td>Fail(" + ex.Message + ")</td>");
                                dr["SendStatus"] = false;
                            }
                            sb.Append("</tr>");
                            dt.Rows.Add(dr);
                        }
                    }
                    sb.Append("</table></div>");
                    if (dt.Rows.Count > 0)
                    {
                        String status = objAdmin.SaveSMSLog(dt);
                        if (status != "")
                        {
                            sb.Append("<tr class='reportData1' align='left'><td colspan='3'>" + status + "</td></tr>");
                        }
                    }
                }
                else
                {
                    sb.Append("<span class='style24'>No phone connected !</span>");
                }
            }
            else
            {
                sb.Append("<span class='style24'>Port not opened</span>");
            }
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }
        finally
        {
            if ((comm != null) && (comm.IsOpen()))
            {
                comm.Close();
            }
        }

        return sb.ToString();
    }

    #region send message through internet using URL

    /// <summary>
    /// Sends one text to each non-empty number through the HTTP gateway in the four-argument
    /// SendSMS, logs each attempt with the sending user and returns the report. The text is not
    /// prefixed with the college name here; the gateway call appends the sender id instead.
    /// </summary>
    public String SendSMSByInternet(String[] arrMobileNo, String[] arrRollNo, String sendMessage)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        String collegeMsgHeader = General.CollegeShortName;
        try
        {
            // The log keeps at most 500 characters of the text, while the full sendMessage is
            // still passed to the gateway call below. For example, a 620-character message is
            // logged as its first 500 characters.
            String message = sendMessage.Length > 500 ? sendMessage.Substring(0, 500) : sendMessage;
            DataTable dt = new DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));
            // SendBy is stored as Int16; Convert.ToInt16 below throws for session values above
            // 32767, and the outer catch then returns only that message.
            dt.Columns.Add("SendBy", System.Type.GetType("System.Int16"));
            int userId = 0;

            // HttpContext.Current must be non-null, so this method works only inside a web
            // request; without a UserId in the session the log records 0.
            if (HttpContext.Current.Session["UserId"] != null)
            {
                userId = Convert.ToInt16(HttpContext.Current.Session["UserId"]);
            }

            sb.Append("<div id='tblReport' style='background-color:White;'>");
            sb.Append(General.ReportHead("SMS SEND STATUS"));
            sb.Append("<table cellspacing='0' border='1' width='75%'>");
            sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");

            for (int i = 0; i < arrMobileNo.Length; i++)
            {
                if (arrMobileNo[i] != "")
                {
                    sb.Append("<tr class='reportData1' align='left'><td>" + Convert.ToString(i + 1) + "</td>");
                    sb.Append("<td>" + arrRollNo[i] + "</td><td>" + arrMobileNo[i] + "</td>");

                    DataRow dr = dt.NewRow();
                    dr["Code"] = arrRollNo[i];
                    dr["MobileNo"] = arrMobileNo[i];
                    dr["SendingMessage"] = message;
                    dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                    dr["SendBy"] = userId;
                    try
                    {
                        // The empty user and password arguments are passed on, but the
                        // four-argument SendSMS builds its request from General settings alone.
                        string returnStatus = SendSMS("", "", arrMobileNo[i], sendMessage);
                        sb.Append("<td>" + returnStatus + "</td>");
                        // A send counts as successful when the gateway's reply text contains the
                        // mobile number. For example, a reply that echoes 9876543210 marks that
                        // row true, while an error message that does not include the number marks
                        // it false.
                        if (returnStatus.IndexOf(arrMobileNo[i]) >= 0)
                        {
                            dr["SendStatus"] = true;
                        }
                        else
                        {
                            dr["SendStatus"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        sb.Append("<td>Fail(" + ex.Message + ")</td>");
                        dr["SendStatus"] = false;
                    }
                    sb.Append("</tr>");
                    dt.Rows.Add(dr);
                }
            }
            sb.Append("</table></div>");
            if (dt.Rows.Count > 0)
            {
                String status = objAdmin.SaveSMSLog(dt);
                if (status != "")
                {
                    sb.Append("<tr class='reportData1' align='left'><td colspan='3'>" + status + "</td></tr>");
                }
            }
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }

        return sb.ToString();
    }
    /// <summary>
    /// Internet overload that takes one message per number. It does not skip empty numbers, so
    /// every index gets a report row, a gateway request and a log row. arrRollNo and arrMessage
    /// must be at least as long as arrMobileNo.
    /// </summary>
    public String SendSMSByInternet(String[] arrMobileNo, String[] arrRollNo, String[] arrMessage)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();

        try
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("SendBy", System.Type.GetType("System.Int16"));
            int userId = 0;

            if (HttpContext.Current.Session["UserId"] != null)
            {
                userId = Convert.ToInt16(HttpContext.Current.Session["UserId"]);
            }
            sb.Append("<div id='tblReport' style='background-color:White;'>");
            sb.Append(General.ReportHead("SMS SEND STATUS"));
            sb.Append("<table cellspacing='0' border='1' width='75%'>");
            sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");
            String collegeMsgHeader = General.CollegeShortName;
            for (int i = 0; i < arrMobileNo.Length; i++)
            {
                sb.Append("<tr class='reportData1' align='left'><td>" + Convert.ToString(i + 1) + "</td>");
                sb.Append("<td>" + arrRollNo[i] + "</td><td>" + arrMobileNo[i] + "</td>");

                DataRow dr = dt.NewRow();
                dr["Code"] = arrRollNo[i];
                dr["MobileNo"] = arrMobileNo[i];
                // Only the logged copy is cut to 500 characters; the full message is sent to the
                // gateway below.
                dr["SendingMessage"] = arrMessage[i].Length > 500 ? arrMessage[i].Substring(0, 500) : arrMessage[i];
                dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                dr["SendBy"] = userId;

                try
                {
                    // The gateway's reply, or the exception text it returns, is shown directly in
                    // the Message cell of the report.
                    string returnStatus = SendSMS("", "", arrMobileNo[i], arrMessage[i]);
                    sb.Append("<td>" + returnStatus + "</td>");
                    if (returnStatus.IndexOf(arrMobileNo[i]) >= 0)
                    {
                        dr["SendStatus"] = true;
                    }
                    else
                    {
                        dr["SendStatus"] = false;
                    }
                }
                catch (Exception ex)
                {
                    sb.Append("<td>Fail(" + ex.Message + ")</td>");
                    dr["SendStatus"] = false;
                }
                sb.Append("</tr>");
                dt.Rows.Add(dr);
            }
            sb.Append("</table></div>");
            if (dt.Rows.Count > 0)
            {
                String status = objAdmin.SaveSMSLog(dt);
                if (status != "")
                {
                    sb.Append("<tr class='reportData1' align='left'><td colspan='3'>" + status + "</td></tr>");
                }
            }
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }

        return sb.ToString();
    }
    /// <summary>
    /// Internet overload that reads Code and MobileNo from each row of DtDetails and sends the same
    /// text to every non-empty number. Its report div is hidden like the modem overloads that take
    /// a single message.
    /// </summary>
    public String SendSMSByInternet(DataTable DtDetails, String sendMessage)
    {
        objAdmin = new CAPAdminDAL();
        StringBuilder sb = new StringBuilder();
        try
        {
            String message = sendMessage.Length > 500 ? sendMessage.Substring(0, 500) : sendMessage;
            DataTable dt = new DataTable();
            dt.Columns.Add("Code", System.Type.GetType("System.String"));
            dt.Columns.Add("ReceipName", System.Type.GetType("System.String"));
            dt.Columns.Add("MobileNo", System.Type.GetType("System.String"));
            dt.Columns.Add("SendingMessage", System.Type.GetType("System.String"));
            dt.Columns.Add("SendStatus", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("DOS", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("SendBy", System.Type.GetType("System.Int16"));
            int userId = 0;

            if (HttpContext.Current.Session["UserId"] != null)
            {
                userId = Convert.ToInt16(HttpContext.Current.Session["UserId"]);
            }

            // Written with display:none, so the calling page decides when the report is shown.
            sb.Append("<div id='tblReport' style='background-color:White;display:none'>");
            sb.Append(General.ReportHead("SMS SEND STATUS"));
            sb.Append("<table cellspacing='0' border='1' width='75%'>");
            sb.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:15%'>Roll.No</td><td style=width:15%'>Mobile.No</td><td>Message</td></tr>");

            int i = 0;
            foreach (DataRow dr1 in DtDetails.Rows)
            {
                i++;
                string Code = dr1["Code"].ToString();
                string MobileNo = dr1["MobileNo"].ToString();
                if (MobileNo != "")
                {
                    sb.Append("<tr class='reportData1' align='left'><td>" + i + "</td>");
                    sb.Append("<td>" + Code + "</td><td>" + MobileNo + "</td>");

                    DataRow dr = dt.NewRow();
                    dr["Code"] = Code;
                    dr["MobileNo"] = MobileNo;
                    dr["SendingMessage"] = message;
                    dr["DOS"] = General.ConvertUTCTimeToIndianTime();
                    dr["SendBy"] = userId;
                    try
                    {
                        // Each number triggers its own synchronous HTTP request, so a long table
                        // means one round trip per recipient in sequence.
                        string returnStatus = SendSMS("", "", MobileNo, sendMessage);
                        sb.Append("<td>" + returnStatus + "</td>");
                        if (returnStatus.IndexOf(MobileNo) >= 0)
                        {
                            dr["SendStatus"] = true;
                        }
                        else
                        {
                            dr["SendStatus"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        sb.Append("<td>Fail(" + ex.Message + ")</td>");
                        dr["SendStatus"] = false;
                    }
                    sb.Append("</tr>");
                    dt.Rows.Add(dr);
                }
            }
            sb.Append("</table></div>");
            if (dt.Rows.Count > 0)
            {
                String status = objAdmin.SaveSMSLog(dt);
                if (status != "")
                {
                    // In this overload the log status is wrapped in a span rather than a table
                    // row.
                    sb.Append("<span>" + status + "</span>");
                }
            }
        }
        catch (Exception ex)
        {
            sb.Append(ex.Message);
        }

        return sb.ToString();
    }

    #region Send SMS to perticular number

    /// <summary>
    /// Sends one message to one number through an HTTPS GET to the configured gateway and returns
    /// the response body as the status text. It never throws: any exception is turned into its
    /// message, which the callers then treat as a failed send because it will not normally contain
    /// the number.
    /// </summary>
    public String SendSMS(String User, String password, string Mobile_Number, string Message)
    {
        // The sender id is appended to the text after a space, and the combined string is
        // URL-encoded so spaces and symbols survive in the query string. For example, "Hi there"
        // with sender id ABC becomes "Hi+there+ABC".
        Message = HttpUtility.UrlEncode(Message + " " + General.SenderIdParamValue);
        StreamWriter myWriter = null;
        StreamReader myReader = null;

        try
        {
            // Parameter names and values all come from General, so the gateway can be changed
            // through settings. The mobile number and the extra parameters are inserted without
            // encoding, so they must already be valid in a URL.
            String url = "https://" + General.SMSUrl + "?" + General.UserIdParamName + "=" + General.UserIdParamValue
                      + "&" + General.PasswordParamName + "=" + General.PasswordParamValue
                      + "&" + General.MobileParamName + "=" + Mobile_Number + "&" + General.SenderIdParamName
                          + "=" + General.SenderIdParamValue + "&" + General.MessageParamName + "=" + Message +
                           General.SMSOtherParameters;

            // WebRequest.Create picks the HTTP handler from the https scheme, and GetResponse
            // throws WebException on error status codes, which the catch below turns into the
            // returned text.
            WebRequest objWebRequest = WebRequest.Create(url);
            HttpWebResponse objWebResponse = (HttpWebResponse)objWebRequest.GetResponse();
            Stream objStream = objWebResponse.GetResponseStream();
            StreamReader objStreamReader = new StreamReader(objStream);
            String Response = objStreamReader.ReadToEnd();

            objWebResponse.Close();
            objStream.Close();
            objStreamReader.Close();
            return Response;

        }
        catch (Exception ex)
        {
            // Returning the exception message keeps the batch loops running for the remaining
            // numbers.
            return ex.Message;

        }
        finally
        {
            if (myWriter != null)
            {
                myWriter.Close();
            }

            if (myReader != null)
            {
                myReader.Close();
            }
        }

    }

    /// <summary>
    /// Fetches the remaining SMS credit by a GET to General.SMSBalanceLink and returns the trimmed
    /// response body. No request is made when the link is empty, and any exception is returned as
    /// its message text.
    /// </summary>
    public static string SMSCreditBalance()
    {
        string Response = string.Empty;
        try
        {
            string url = General.SMSBalanceLink;
            // An empty link returns an explanatory message instead of calling WebRequest.Create,
            // which would throw on an empty URI.
            if (url != string.Empty)
            {
                WebRequest objWebRequest = WebRequest.Create(url);
                HttpWebResponse objWebResponse = (HttpWebResponse)objWebRequest.GetResponse();
                Stream objStream = objWebResponse.GetResponseStream();
                StreamReader objStreamReader = new StreamReader(objStream);
                Response = objStreamReader.ReadToEnd();

                // The body is trimmed so surrounding whitespace or line breaks from the server do
                // not show on the page.
                Response = Response.Trim();
                objStream.Close();
                objStreamReader.Close();
            }
            else
            {
                Response = "No url to get sms credits balance";
            }

        }
        catch (Exception ex)
        {
            Response = ex.Message;

        }

        return Response;

    }



    #endregion

    #endregion

    #region mail process for stakeholders

    /// <summary>
    /// Sends one plain-text e-mail to all valid addresses in the EmailId column of DtDetails and
    /// returns an HTML status span or the exception text. SMTP settings come from the first row of
    /// GetSMTPDetails('A'); without any row no mail is sent and a prompt to set SMTP details is
    /// returned.
    /// </summary>
    public String SendMail(DataTable DtDetails, String sendMessage, String subject)
    {
        StringBuilder sb = new StringBuilder();
        objAdmin = new CAPAdminDAL();
        DataTable dt = objAdmin.GetSMTPDetails('A');
        if (dt != null && dt.Rows.Count > 0)
        {
            DataRow dr = dt.Rows[0];
            String SmtpAddress = dr["SmtpAddress"].ToString();
            String Sender = dr["SmtpuserId"].ToString();
            string Password = dr["SmtpPassword"].ToString();
            // The stored password is passed through General.DecryptFromBase64String before use;
            // the SMTP login fails if the stored value was not written in the form that method
            // expects.
            Password = General.DecryptFromBase64String(Password);


            smtpClient = new SmtpClient();
            try
            {
                MailMessage message = new MailMessage();
                MailAddress fromAddress = new MailAddress(Sender, General.CollegeShortName);
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.Host = SmtpAddress;
                // Port 587 with EnableSsl set means the client starts TLS on a plain connection;
                // the 10,000 ms timeout ends a send that takes longer than ten seconds with an
                // exception.
                smtpClient.Port = 587;
                smtpClient.Credentials = new System.Net.NetworkCredential(Sender, Password);
                smtpClient.EnableSsl = true;
                smtpClient.Timeout = 10000;
                // UseDefaultCredentials is set after Credentials; in System.Net.Mail, setting it
                // to true would replace the explicit login, so false keeps the sender credentials
                // in place.
                smtpClient.UseDefaultCredentials = false;
                message.From = fromAddress;

                // The first row's address becomes the To recipient. An empty DtDetails throws
                // here, and the catch returns that message. If the first address is invalid, the
                // message has no To address and relies on the CC list.
                string mailId = DtDetails.Rows[0]["EmailId"].ToString().Trim();
                if (IsValidEmail(mailId))
                {
                    message.To.Add(mailId);
                }

                message.Subject = subject;
                message.IsBodyHtml = false;
                message.Body = sendMessage;
                // Every valid address, including the first one already in To, is also added to CC,
                // so the first recipient is listed twice. Invalid or empty addresses are skipped
                // without notice.
                foreach (DataRow Dr in DtDetails.Rows)
                {
                    mailId = Dr["EmailId"].ToString().Trim();
                    if (IsValidEmail(mailId))
                    {
                        message.CC.Add(mailId);
                    }
                }
                // The send is synchronous; authentication, connection or timeout failures throw
                // and end up in the catch, which returns only the exception text.
                smtpClient.Send(message);
                sb.Append("<span class='style24'>Mail has been sent successfully..</span>");
            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }
        }
        else
        {
            sb.Append("<span class='style24'>Please set SMTP details in admin module</span>");
        }
        return sb.ToString();
    }


    /// <summary>
    /// Sends one HTML e-mail with the listed files attached to all valid addresses in DtDetails,
    /// using the same SMTP settings and recipient rules as SendMail. On success it returns an empty
    /// string, and on failure the exception message. The finally block releases the attachments
    /// whether or not sending succeeded.
    /// </summary>
    public String SendMailWithAttachment(DataTable DtDetails, String sendMessage, String subject, String[] _attachements)
    {
        StringBuilder sb = new StringBuilder();
        MailMessage mailMsg = new MailMessage();
        Attachment attachment = null;

        objAdmin = new CAPAdminDAL();
        DataTable dt = objAdmin.GetSMTPDetails('A');
        if (dt != null && dt.Rows.Count > 0)
        {

            try
            {

                DataRow dr = dt.Rows[0];
                String SmtpAddress = dr["SmtpAddress"].ToString();
                String Sender = dr["SmtpuserId"].ToString();
                string Password = dr["SmtpPassword"].ToString();
                Password = General.DecryptFromBase64String(Password);
                MailAddress fromAddress = new MailAddress(Sender, General.CollegeShortName);

                mailMsg.BodyEncoding = System.Text.Encoding.UTF8;
                mailMsg.Subject = subject;
                mailMsg.Body = sendMessage;
                // Each path is read into an Attachment; a missing file throws, and the catch
                // reports it before anything is sent. A null array also throws here and is
                // reported the same way.
                foreach (String _attachement in _attachements)
                {
                    attachment = new Attachment(_attachement);
                    mailMsg.Attachments.Add(attachment);
                }
                mailMsg.Priority = MailPriority.High;
                // The body is sent as HTML with UTF-8 encoding and high priority, unlike the
                // plain-text SendMail.
                mailMsg.IsBodyHtml = true;
                mailMsg.From = fromAddress;

                // To and CC are filled exactly as in SendMail: the first row goes to To, and every
                // valid address, including that one, goes to CC.
                String mailId = DtDetails.Rows[0]["EmailId"].ToString().Trim();
                if (IsValidEmail(mailId))
                {
                    mailMsg.To.Add(mailId);
                }

                foreach (DataRow Dr in DtDetails.Rows)
                {
                    mailId = Dr["EmailId"].ToString().Trim();
                    if (IsValidEmail(mailId))
                    {
                        mailMsg.CC.Add(mailId);
                    }
                }

                // A local client is built for each call and configured after the message is ready,
                // so a failure while building the message never opens an SMTP connection.
                SmtpClient smtpClient = new SmtpClient();
                smtpClient.Timeout = 10000;
                smtpClient.Port = 587;
                smtpClient.Credentials = new System.Net.NetworkCredential(Sender, Password);
                smtpClient.UseDefaultCredentials = false;
                smtpClient.EnableSsl = true;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.Host = SmtpAddress;
                smtpClient.Send(mailMsg);

            }
            catch (Exception ex)
            {
                sb.Append(ex.Message);
            }
            finally
            {
                // Disposing each attachment releases the file handles it holds, so the attached
                // files can be moved or deleted after the call even when sending failed.
                foreach (Attachment attachment1 in mailMsg.Attachments)
                {
                    attachment1.Dispose();
                }
                mailMsg.Attachments.Dispose();
                mailMsg = null;
            }
        }
        else
        {
            sb.Append("<span class='style24'>Please set SMTP details in admin module</span>");
        }
        return sb.ToString();
    }

    #endregion
    //Email validation check
    public static bool IsValidEmail(string Email)
    {
        return Email != null && Email != "" && Regex.IsMatch(Email, @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
    }

}
