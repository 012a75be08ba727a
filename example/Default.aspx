<%@ Page Language="C#" %>
<%@ Import Namespace="Belrelio.PowerEasy.API" %>
<script runat="server">
    // Request here is the page's own; the library's is named in full
    protected void Register(object sender, EventArgs e)
    {
        Result.Text = "Request.RegUser: " + HttpUtility.HtmlEncode(Belrelio.PowerEasy.API.Request.RegUser(UserName.Text,
            Password.Text, "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""));
    }

    protected void LogOn(object sender, EventArgs e)
    {
        if (!Users.LoginUser(UserName.Text, this))
        {
            Result.Text = "Users.LoginUser: false";
            return;
        }
        string answer = Belrelio.PowerEasy.API.Request.LogOn(UserName.Text, Password.Text, "1");
        Result.Text = "Users.LoginUser: true<br/>Request.LogOn: " + HttpUtility.HtmlEncode(answer);
        if (answer == "true")
        {
            string tags = Belrelio.PowerEasy.API.Request.RegLogOn(UserName.Text, Password.Text, "1");
            Result.Text += "<br/>Request.RegLogOn: " + HttpUtility.HtmlEncode(tags) + tags;
        }
    }
</script>
<html>
<body>
    <form runat="server">
        User name <asp:TextBox ID="UserName" runat="server" />
        Password <asp:TextBox ID="Password" TextMode="Password" runat="server" />
        <asp:Button Text="register" OnClick="Register" runat="server" />
        <asp:Button Text="log on" OnClick="LogOn" runat="server" />
        <p><asp:Literal ID="Result" runat="server" /></p>
    </form>
</body>
</html>
