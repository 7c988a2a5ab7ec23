<%@ WebHandler Language="C#" Class="AdmissionRegister" %>
// The college admission register as a PDF: admissionregister.ashx?CourseId=1&BranchId=0&Year=2024&EntryType=R
// (BranchId 0: every branch; Year: the batch, four digits; EntryType R regular, L lateral, anything else: both).
// The rows of CAPAdminDAL.GetAdmissionRegister, one line a student, under the page heading that
// ITextEvents draws (academic year, page number, Session "arreporthead").
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using iTextSharp.text;
using iTextSharp.text.pdf;

public class AdmissionRegister : IHttpHandler, IRequiresSessionState
{
    static readonly string[] Columns = { "RollNo", "AdmissionNo", "StudentName", "Gender", "DOB", "DOA", "Branch", "SemesterName",
        "SeatType", "AdmissionType", "CasteName", "FatherName", "MobileNumber", "PVillage", "PDistrict" };

    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        int year = int.Parse(request["Year"]);
        DataTable register = new NsCAPDAL.CAPAdminDAL().GetAdmissionRegister(int.Parse(request["CourseId"] ?? "0"),
            int.Parse(request["BranchId"] ?? "0"), year, request["EntryType"] ?? "").Tables[0];
        context.Session["arreporthead"] = General.CollegeName ?? "";

        context.Response.ContentType = "application/pdf";
        Document document = new Document(PageSize.A3.Rotate(), 29.2F, 29.2F, 70, 30);
        PdfWriter writer = PdfWriter.GetInstance(document, context.Response.OutputStream);
        writer.PageEvent = new ITextEvents { AcdYear = year };
        document.Open();
        Font bold = FontFactory.GetFont(FontFactory.HELVETICA, 10, Font.BOLD), normal = FontFactory.GetFont(FontFactory.HELVETICA, 8);
        Paragraph head = new Paragraph(General.CollegeName + "\nCOLLEGE ADMISSION REGISTER FOR THE ACADEMIC YEAR " + year + " - " + (year + 1).ToString().Substring(2, 2), bold);
        head.Alignment = Element.ALIGN_CENTER;
        document.Add(head);
        PdfPTable table = new PdfPTable(Columns.Length + 1);
        table.WidthPercentage = 100;
        table.HeaderRows = 1;
        table.SpacingBefore = 10;
        table.AddCell(new Phrase("Sl.No", bold));
        foreach (string column in Columns)
            table.AddCell(new Phrase(column, bold));
        int slNo = 1;
        foreach (DataRow row in register.Rows)
        {
            table.AddCell(new Phrase((slNo++).ToString(), normal));
            foreach (string column in Columns)
                table.AddCell(new Phrase(row[column].ToString(), normal));
        }
        document.Add(table);
        document.Close();
    }
}
