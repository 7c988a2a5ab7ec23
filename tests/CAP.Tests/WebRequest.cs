using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace CAP.Tests
{
    /// <summary>
    /// Sets HttpContext.Current to a request on the site's ajax folder with an in-process session,
    /// as the site gives the code it calls (report heads read the request; the DAL reads the session).
    /// </summary>
    public static class WebRequest
    {
        public static HttpContext Begin(int userId = 1, int levelId = 1, int departmentId = 1)
        {
            var context = new HttpContext(new Worker());
            var session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["UserId"] = userId;
            context.Session["LevelId"] = levelId;
            context.Session["DepartmentId"] = departmentId;
            context.Session["DepartmentID"] = departmentId;
            HttpContext.Current = context;
            return context;
        }

        private class Worker : SimpleWorkerRequest
        {
            public Worker() : base("/", AppDomain.CurrentDomain.BaseDirectory, "ajax/ajax.aspx", "", new StringWriter()) { }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderHost ? "127.0.0.1:8080" : base.GetKnownRequestHeader(index);
            }
        }
    }
}
