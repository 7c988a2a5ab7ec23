<%@ WebHandler Language="C#" Class="AjaxCall" %>
// The site's one ajax entry: ajax/call.ashx?class=General&method=ShowBranchAndYear&CourseId=1
// calls the public method named in the request on one of the code layer's classes, binds the
// request's values to its parameters by name, and writes back what it returns.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json.Linq;

public class AjaxCall : IHttpHandler, IRequiresSessionState
{
    static readonly Type[] Classes = { typeof(General), typeof(SMSProcess), typeof(NsCAPDAL.CAPAdminDAL),
        typeof(NsCAPDAL.CAPEmpDAL), typeof(NsCAPDAL.CAPStoresDAL), typeof(NsCAPDAL.CAPOldData) };

    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";
        string missing, outs;
        object result = Call(context.Request["class"] ?? "General", context.Request["method"], context.Request, out missing, out outs);
        context.Response.Write(missing ?? Render(result) + outs);
    }

    // Runs ClassName.Method with the request's values; the overload with the most parameters that
    // the request fully gives is taken. Its out values come back as "name: value" lines.
    static object Call(string className, string methodName, HttpRequest request, out string missing, out string outs)
    {
        outs = "";
        Type type = Classes.FirstOrDefault(t => t.Name.Equals(className, StringComparison.OrdinalIgnoreCase));
        MethodInfo[] methods = type == null ? new MethodInfo[0] : type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
            .Where(m => m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase)).OrderByDescending(m => m.GetParameters().Length).ToArray();
        missing = methods.Length == 0 ? "Unknown method: " + className + "." + methodName : null;
        foreach (MethodInfo method in methods)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            string absent = null;
            for (int i = 0; i < parameters.Length && absent == null; i++)
            {
                if (parameters[i].IsOut)
                    continue;
                string value = request[parameters[i].Name];
                if (value == null)
                    absent = parameters[i].Name;
                else
                    args[i] = Convert(value, parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType, type, request);
            }
            if (absent != null)
            {
                missing = missing ?? "Missing value: " + absent;
                continue;
            }
            object result;
            try
            {
                result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), args);
            }
            catch (TargetInvocationException ex)
            {
                throw new HttpException(500, ex.InnerException.Message, ex.InnerException);
            }
            missing = null;
            for (int i = 0; i < parameters.Length; i++)
                if (parameters[i].ParameterType.IsByRef)
                    outs += "<div>" + parameters[i].Name + ": " + Render(args[i]) + "</div>";
            return result;
        }
        return null;
    }

    // Text to the parameter's type: numbers, bool, char, arrays as comma lists; a DataSet or
    // DataTable takes rows given as [{"Column":value,...},...], or a copy of what the method named
    // in the value ("Method" or "Class.Method") returns.
    static object Convert(string value, Type type, Type owner, HttpRequest request)
    {
        if (type == typeof(string))
            return value;
        if (type == typeof(char))
            return value.Length > 0 ? value[0] : ' ';
        if (type == typeof(bool))
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
        if (type.IsArray)
        {
            string[] items = value.Length == 0 ? new string[0] : value.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
                array.SetValue(Convert(items[i].Trim(), type.GetElementType(), owner, request), i);
            return array;
        }
        if (type == typeof(DataSet) || type == typeof(DataTable))
        {
            object source;
            if (value.StartsWith("["))
                source = Rows(value);
            else
            {
                int dot = value.LastIndexOf('.');
                string missing, outs;
                source = Call(dot < 0 ? owner.Name : value.Substring(0, dot), value.Substring(dot + 1), request, out missing, out outs);
                if (missing != null)
                    throw new HttpException(400, missing);
            }
            DataSet ds = source as DataSet;
            DataTable table = ds != null ? ds.Tables[0] : (DataTable)source;
            if (type == typeof(DataTable))
                return table.Copy();
            if (ds != null)
                return ds.Copy();
            ds = new DataSet();
            ds.Tables.Add(table.Copy());
            return ds;
        }
        return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    // [{"Column":value,...},...] as a table: columns in the order sent, each typed by all its values
    // (whole numbers Int64, any fraction Double, true/false Boolean, else String), null as DBNull.
    static DataTable Rows(string json)
    {
        // dates stay text as sent (the procedures read the forms the pages write)
        JArray rows = JArray.Load(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
        var types = new System.Collections.Generic.Dictionary<string, Type>();
        var names = new System.Collections.Generic.List<string>();
        foreach (JProperty cell in rows.Children<JObject>().SelectMany(row => row.Properties()))
        {
            JTokenType kind = cell.Value.Type;
            Type type = kind == JTokenType.Null ? null : kind == JTokenType.Integer ? typeof(long) : kind == JTokenType.Float ? typeof(double)
                : kind == JTokenType.Boolean ? typeof(bool) : typeof(string);
            Type known;
            if (!types.TryGetValue(cell.Name, out known))
                names.Add(cell.Name);
            else if (type == null || known == type || known == typeof(double) && type == typeof(long))
                type = known;
            else if (known != null)
                type = known == typeof(long) && type == typeof(double) ? type : typeof(string);
            types[cell.Name] = type;
        }
        DataTable table = new DataTable();
        foreach (string name in names)
            table.Columns.Add(name, types[name] ?? typeof(string));
        foreach (JObject row in rows.Children<JObject>())
        {
            DataRow line = table.NewRow();
            foreach (JProperty cell in row.Properties())
                line[cell.Name] = cell.Value.Type == JTokenType.Null ? DBNull.Value : cell.Value.ToObject(table.Columns[cell.Name].DataType);
            table.Rows.Add(line);
        }
        return table;
    }

    // A string as it is; a DataSet or DataTable as HTML tables; a list item by item.
    static string Render(object value)
    {
        if (value == null)
            return "";
        if (value is string)
            return (string)value;
        if (value is DataSet)
            return Render(((DataSet)value).Tables);
        DataTable table = value as DataTable;
        if (table != null)
        {
            StringBuilder sb = new StringBuilder("<table border='1'><tr>");
            foreach (DataColumn column in table.Columns)
                sb.Append("<th>" + HttpUtility.HtmlEncode(column.ColumnName) + "</th>");
            sb.Append("</tr>");
            foreach (DataRow row in table.Rows)
                sb.Append("<tr>" + string.Concat(row.ItemArray.Select(cell => "<td>" + HttpUtility.HtmlEncode(System.Convert.ToString(cell, CultureInfo.InvariantCulture)) + "</td>")) + "</tr>");
            return sb.Append("</table>").ToString();
        }
        if (value is IEnumerable)
            return string.Join(value is DataTableCollection ? "" : ",", ((IEnumerable)value).Cast<object>().Select(Render));
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
