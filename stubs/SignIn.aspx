<%-- Stand-in for the hospital's sign-in service: SignIn.aspx?UserCode=U1&HoCode=H1 puts both codes into the session. --%>
<%@ Page Language="C#" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        Session["UserCode"] = Request["UserCode"];
        Session["HoCode"] = Request["HoCode"];
        Response.Write("Signed in as " + HttpUtility.HtmlEncode(Request["UserCode"]) + " of " + HttpUtility.HtmlEncode(Request["HoCode"]));
    }
</script>
