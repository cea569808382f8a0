/*
 * Drives the template upgrade tool's MainForm, referenced under the alias iwms, over a temporary
 * site. The tool rewrites remark links in template pages, leaves other pages byte for byte, and
 * adds missing entries to the GB2312 language pack. The upgrade handler is clicked twice to show
 * that a second run gives the same message and no duplicate nodes.
 */
extern alias iwms;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using MainForm = iwms::iwms模板升级.MainForm;

public class UpgradeToolTests {
	[Fact]
	public void UpgradesTemplatesAndLanguagePack() {
		string site = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(site, "template"));
		Directory.CreateDirectory(Path.Combine(site, "language"));
		string show = Path.Combine(site, "template", "show.aspx");
		// Written as UTF-8 without a byte order mark; the upgrade saves it with one.
		File.WriteAllText(show, "<%@ Page Inherits=\"VELVOZO.Pages.Show\" %><a href=\"remark.aspx?id=<%=articleID%>\">评论</a>", new UTF8Encoding(false));
		string list = Path.Combine(site, "template", "list.aspx");
		byte[] listBytes = Encoding.UTF8.GetBytes("<%@ Page Inherits=\"VELVOZO.Pages.List\" %><%=StepPath()%>");
		File.WriteAllBytes(list, listBytes);
		string lang = Path.Combine(site, "language", "language.xml");
		File.WriteAllText(lang, "<?xml version=\"1.0\" encoding=\"gb2312\"?><languagePack><admin_softadd.aspx><html_title>添加软件</html_title><name>名称</name></admin_softadd.aspx></languagePack>", Encoding.GetEncoding(936));

		var form = new MainForm();
		FormHelper.Field<TextBox>(form, "tb_path").Text = site;
		Assert.Equal("模板、风格及语言包已成功升级", FormHelper.Click(form, "Bt_upgradeClick"));
		Assert.Equal("模板、风格及语言包已成功升级", FormHelper.Click(form, "Bt_upgradeClick"));

		byte[] saved = File.ReadAllBytes(show);
		Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, new[] { saved[0], saved[1], saved[2] });
		Assert.Equal("<%@ Page Inherits=\"VELVOZO.Pages.Show\" %><a href=\"<%=GetUrlRemark(articleID)%>\">评论</a>", File.ReadAllText(show));
		// list.aspx has no remark link, and its bytes, without a mark, stay as written.
		Assert.Equal(listBytes, File.ReadAllBytes(list));

		var xd = new XmlDocument();
		xd.Load(lang);
		Assert.Equal("图片", xd.SelectSingleNode("/languagePack/imglist.aspx/html_title_pic").InnerText);
		Assert.Equal("推荐软件", xd.SelectSingleNode("/languagePack/membersoftadd.aspx/html_title").InnerText);
		Assert.Equal("名称", xd.SelectSingleNode("/languagePack/membersoftadd.aspx/name").InnerText);
		Assert.Equal(1, xd.SelectNodes("/languagePack/imglist.aspx/html_title_pic").Count);
		// After two runs there is one html_title_pic and membersoftadd.aspx has two children,
		// while the node already there is kept as it was.
		Assert.Equal(2, xd.SelectNodes("/languagePack/membersoftadd.aspx/*").Count);
		Assert.Equal("添加软件", xd.SelectSingleNode("/languagePack/admin_softadd.aspx/html_title").InnerText);
	}

	[Fact]
	public void RefusesAnEmptyOrMissingFolder() {
		var form = new MainForm();
		// With no folder typed the tool refuses, and a path that does not exist gets a second
		// message.
		Assert.Equal("请选择iwms目录", FormHelper.Click(form, "Bt_upgradeClick"));
		FormHelper.Field<TextBox>(form, "tb_path").Text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Assert.Equal("你选择的iwms目录不存在", FormHelper.Click(form, "Bt_upgradeClick"));
	}
}
