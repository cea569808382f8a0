<%@ Page Language="C#" Inherits="VELVOZO.Upgrade" %>
<html>
<head>
<title>网站升级到6.0版</title>
</head>
<body>
<form runat="server">
<asp:PlaceHolder id="readme" runat="server">
	<p>本程序将5.4版网站的配置升级到6.0版。升级前请先备份数据库。</p>
	<p><asp:Button id="submit" runat="server" Text="开始升级" OnClick="Submit_OnClick" /></p>
</asp:PlaceHolder>
<asp:PlaceHolder id="over" runat="server">
	<p>升级成功！</p>
</asp:PlaceHolder>
<asp:PlaceHolder id="upgraded" runat="server">
	<p>网站已经升级过了。</p>
</asp:PlaceHolder>
</form>
</body>
</html>
