<%@ WebHandler Language="C#" Class="LogIn" %>
// The site's log-in: login.ashx?userid=admin&password=...  (staff, CheckLogIn), or
// login.ashx?rollno=...&password=...&logintype=S  (students, CheckStudentLogIn). The row the
// log-in returns fills the Session keys the code reads: UserId, LevelId, DepartmentId.
// login.ashx alone tells who is logged in.
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;

public class LogIn : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        if (request["userid"] == null && request["rollno"] == null)
        {
            context.Response.Write(context.Session["UserId"] == null ? "Not logged in." : string.Format("Logged in: UserId {0}, LevelId {1}, DepartmentId {2}",
                context.Session["UserId"], context.Session["LevelId"], context.Session["DepartmentId"]));
            return;
        }
        NsCAPDAL.CAPAdminDAL dal = new NsCAPDAL.CAPAdminDAL();
        DataTable details;
        string error;
        if (request["rollno"] != null)
            details = dal.CheckStudentLogIn(request["rollno"], request["password"] ?? "", out error, (request["logintype"] ?? "S")[0]);
        else
            error = dal.CheckLogIn(request["userid"] ?? "", request["password"] ?? "", out details);
        context.Session.Clear();
        if (details == null || details.Rows.Count == 0)
        {
            context.Response.Write(string.IsNullOrEmpty(error) ? "Log-in refused: wrong user name or password." : "Log-in refused: " + error);
            return;
        }
        DataRow row = details.Rows[0];
        context.Session["UserId"] = Convert.ToInt32(row["UserId"]);
        context.Session["LevelId"] = Convert.ToInt32(row["LevelId"]);
        context.Session["DepartmentId"] = Convert.ToInt32(row["DepartmentId"]);
        context.Response.Write("Logged in: " + HttpUtility.HtmlEncode(request["rollno"] ?? request["userid"]));
    }
}
