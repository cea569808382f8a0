<%@ Page Language="C#" %>
<%@ Import Namespace="VELVOZO.Controls" %>
<script runat="server">
	void Page_Load(object sender, EventArgs e) {
		string value = Request.QueryString["value"] ?? "";
		foreach (Control c in new Control[] { text, check, list, drop }) {
			ControlUtility.SetValue(c, value);
			read.Text += c.ID + ": " + Server.HtmlEncode(ControlUtility.GetValue(c)) + "<br />";
		}
	}
</script>
<html>
<head><title>ControlUtility</title></head>
<body>
<form runat="server">
	<asp:TextBox id="text" runat="server" />
	<asp:CheckBox id="check" runat="server" />
	<asp:CheckBoxList id="list" runat="server"><asp:ListItem>a</asp:ListItem><asp:ListItem>bc</asp:ListItem><asp:ListItem>abc</asp:ListItem></asp:CheckBoxList>
	<asp:DropDownList id="drop" runat="server"><asp:ListItem>a</asp:ListItem><asp:ListItem>bc</asp:ListItem></asp:DropDownList>
	<p><asp:Literal id="read" runat="server" /></p>
</form>
</body>
</html>
