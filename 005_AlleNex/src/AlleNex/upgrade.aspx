<%@ Page Language="C#" Inherits="AlleNex.Upgrade" %>
<html>
<head>
<title>网站数据库升级</title>
<script type="text/javascript">
// Shows that the upgrade is running; the button still posts the form.
function doupgrade(button) {
	button.value = "正在升级，请稍候……";
}
</script>
</head>
<body>
<form runat="server">
<table id="readme" runat="server">
	<tr><td>
		<asp:Literal id="msg" runat="server" />
		<p>本程序将升级网站的数据库。升级前请先备份数据库。</p>
		<p>每天上传文件数：<asp:TextBox id="uploadPerday" runat="server" Text="0" /></p>
		<p><asp:CheckBox id="velvozoStyle" runat="server" Text="将iwms风格设为所有栏目的默认风格" /></p>
		<p><asp:Button id="submit" runat="server" Text="开始升级" OnClick="Submit_OnClick" /></p>
	</td></tr>
</table>
<table id="over" runat="server">
	<tr><td>数据库升级成功！</td></tr>
</table>
<table id="upgraded" runat="server">
	<tr><td>数据库已经升级过了，不需要再次升级。</td></tr>
</table>
</form>
</body>
</html>
