<%@ Application Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // At start: General's college settings from GetCollegeDetails and the SMS gateway settings
    // from GetSMSDetails, each column into the setter of its name; the feedback scale from GetGradeList.
    void Application_Start(object sender, EventArgs e)
    {
        NsCAPDAL.CAPAdminDAL dal = new NsCAPDAL.CAPAdminDAL();
        Load(dal.GetCollegeDetails(), "CollegeName", "CollegeName", "CollegeAddress", "CollegeAddress", "ContactNumber", "CollegePhoneNo",
            "CollegeCode", "CollegeCode", "ShortName", "CollegeShortName", "PrincipalName", "PrincipalName", "CollegePlace", "CollegePlace",
            "AcadamicYear", "AcadamicYear", "SocietyName", "SocietyName", "UniversityPlace", "UniversityPlace", "ApprovedBy", "ApprovedBy",
            "AffiliatedTo", "AffiliatedTo", "Village", "Village", "District", "District");
        Load(dal.GetSMSDetails(), "smsurl", "SMSUrl", "uidparamname", "UserIdParamName", "uidparamvalue", "UserIdParamValue",
            "pwdparamname", "PasswordParamName", "pwdparamvalue", "PasswordParamValue", "sidparamname", "SenderIdParamName",
            "sidparamvalue", "SenderIdParamValue", "mobileparamname", "MobileParamName", "msgparamname", "MessageParamName",
            "otherparams", "SMSOtherParameters", "balancelink", "SMSBalanceLink");
        // The feedback reports' scale: the most points a feedback grade gives.
        DataTable grades = dal.GetGradeList();
        if (grades != null && grades.Rows.Count > 0)
            General.FeedbackMaxPoints = Convert.ToInt32(grades.Compute("MAX(GradePoints)", ""));
    }

    // columnsAndSetters: column name, General property name, ... ; columns the row lacks are passed over.
    static void Load(DataTable table, params string[] columnsAndSetters)
    {
        if (table == null || table.Rows.Count == 0)
            return;
        for (int i = 0; i < columnsAndSetters.Length; i += 2)
        {
            if (!table.Columns.Contains(columnsAndSetters[i]) || table.Rows[0][columnsAndSetters[i]] == DBNull.Value)
                continue;
            System.Reflection.PropertyInfo setter = typeof(General).GetProperty(columnsAndSetters[i + 1]);
            setter.SetValue(null, Convert.ChangeType(table.Rows[0][columnsAndSetters[i]], setter.PropertyType), null);
        }
    }
</script>
