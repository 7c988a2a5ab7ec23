using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace CAP.Tests
{
    /// <summary>
    /// Sets HttpContext.Current to a request on the site's ajax folder with an in-process session,
    /// as the site gives the code it calls (report heads read the request; the DAL reads the session).
    /// The worker is hosted at "/" over site/, so Server.MapPath works.
    /// </summary>
    public static class WebRequest
    {
        public static HttpContext Begin(int userId = 1, int levelId = 1, int departmentId = 1)
        {
            if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                AppDomain.CurrentDomain.SetData(".appPath", SiteDir());
            }
            var context = new HttpContext(new Worker());
            var session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["UserId"] = userId;
            context.Session["LevelId"] = levelId;
            context.Session["DepartmentId"] = departmentId;
            HttpContext.Current = context;
            // Inside a request Mono swaps in System.Web's configuration system, which looks for the
            // connection strings in the site's Web.config chain and not in the tests' App.config:
            // the client one is put back.
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            if (field != null && field.GetValue(null)?.GetType().Name != "ClientConfigurationSystem")
                field.SetValue(null, Activator.CreateInstance(typeof(ConfigurationManager).Assembly
                    .GetType("System.Configuration.ClientConfigurationSystem"), true));
            return context;
        }

        private static string SiteDir([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "site")) + "/";
        }

        private class Worker : SimpleWorkerRequest
        {
            public Worker() : base("ajax/call.ashx", "", new StringWriter()) { }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderHost ? "127.0.0.1:8080" : base.GetKnownRequestHeader(index);
            }

            // The site's ajax entry, so that MapPath of a bare file name is in site/ajax/ as there.
            public override string GetFilePath() { return "/ajax/call.ashx"; }

            public override string GetUriPath() { return GetFilePath(); }

            public override string GetPathInfo() { return ""; }
        }
    }
}
