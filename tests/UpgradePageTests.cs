/*
 * Runs the two upgrade pages against a fresh site database, giving them by hand the server
 * controls that their markup would create. AlleNex.Upgrade is loaded and submitted, then checked
 * on its tables, its serialized settings and a second run. VELVOZO.Upgrade is checked on the
 * version gate held in the static ConfigInfo.Ver and on the settings it writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELVOZO.DAL;
using VELVOZO.Model;
using Xunit;

public class UpgradePageTests {
	static DataTable Table(DbHelper db, string sql) {
		var dt = new DataTable();
		db.AdapterFill(dt, CommandType.Text, sql);
		return dt;
	}

	static int[] Ints(DbHelper db, string sql) {
		// Convert.ToInt32 takes the column's value whatever integer type SQLite hands back.
		return Table(db, sql).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
	}

	static AlleNex.Upgrade AlleNexPage(string uploadPerday, bool velvozoStyle) {
		var page = new AlleNex.Upgrade {
			readme = new HtmlTable(), over = new HtmlTable(), upgraded = new HtmlTable(), submit = new Button(),
			msg = new Literal(), uploadPerday = new TextBox { Text = uploadPerday }, velvozoStyle = new CheckBox { Checked = velvozoStyle }
		};
		page.Page_Load(page, EventArgs.Empty);
		page.Submit_OnClick(page.submit, EventArgs.Empty);
		return page;
	}

	[Fact]
	public void AlleNexUpgradesAnOlderDatabaseOnce() {
		DbHelper db = SiteDb.Create();
		// 5 becomes the upload limit per day of the groups, and true adds the velvozo style.
		var page = AlleNexPage("5", true);
		Assert.Equal("doupgrade(this);", page.submit.Attributes["onclick"]);
		Assert.True(page.over.Visible);
		Assert.False(page.readme.Visible);

		Assert.False(Table(db, "select * from aClass").Columns.Contains("onepage"));
		Assert.Equal(new[] { 0, 1, 1, 0 }, Ints(db, "select staticPages from aClass order by id"));
		var config = (Hashtable)Serialize.BinDeserializeObject((byte[])db.ExecuteScalar(CommandType.Text, "select config from Aconfig"));
		Assert.False(config.ContainsKey("loginVerify"));
		Assert.Equal("我的网站", config["siteName"]);
		Assert.Equal(12, config["newHours1"]);
		Assert.Equal(true, config["popMenu"]);
		Assert.Equal(new[] { 5, 5 }, Ints(db, "select uploadPerday from groups"));
		// The cast works because the data helper returns SQLite's long as int. The new style
		// becomes the only default and the style of every class.
		int styleId = (int)db.ExecuteScalar(CommandType.Text, "select id from style where path = 'style/velvozo/' and cssDayHot = 'dayhot'");
		Assert.Equal(new[] { styleId }, Ints(db, "select id from style where isdefault = 1"));
		Assert.Equal(new[] { styleId, styleId, styleId, styleId }, Ints(db, "select styleid from aClass"));
		Assert.Equal(new[] { 1, 2, 3 }, Ints(db, "select orderId from aGatherRule order by id"));
		Assert.Equal(4, db.ExecuteScalar(CommandType.Text, "select count(*) from sqlite_master where name in ('aAdvGroup', 'aAdvs', 'uploadLog', 'aGatherDbRule')"));

		// A second run shows upgraded and changes nothing: the limit stays 5 and the style count
		// stays 2.
		var again = AlleNexPage("9", false);
		Assert.True(again.upgraded.Visible);
		Assert.False(again.over.Visible);
		Assert.Equal(new[] { 5, 5 }, Ints(db, "select uploadPerday from groups"));
		Assert.Equal(2, db.ExecuteScalar(CommandType.Text, "select count(*) from style"));
	}

	static VELVOZO.Upgrade VelvozoPage() {
		var page = new VELVOZO.Upgrade { readme = new PlaceHolder(), over = new PlaceHolder(), upgraded = new PlaceHolder(), submit = new Button() };
		page.Page_Load(page, EventArgs.Empty);
		return page;
	}

	[Fact]
	public void VelvozoUpgradesOnlyA54Site() {
		DbHelper db = SiteDb.Create();
		// Ver is static and shared by every page, so it is restored in finally.
		string ver = ConfigInfo.Ver;
		try {
			ConfigInfo.Ver = "5.3";
			var page = VelvozoPage();
			Assert.False(page.submit.Enabled);
			Assert.Equal("非5.4版不能升6.0版", page.submit.Text);

			ConfigInfo.Ver = "5.4";
			page = VelvozoPage();
			Assert.True(page.submit.Enabled);
			page.Submit_OnClick(page.submit, EventArgs.Empty);
			Assert.True(page.over.Visible);
			Assert.False(page.readme.Visible);
		} finally {
			ConfigInfo.Ver = ver;
		}
		// velvozo_config stores its settings as an XML-serialized list of lists, each with the
		// setting's name as its first item.
		var configs = (List<List<object>>)Serialize.XmlDeserializeObject((byte[])db.ExecuteScalar(CommandType.Text, "select configs from velvozo_config"), typeof(List<List<object>>));
		Assert.Equal(new object[] { "siteName", "pageSize", "sortTitleFormat", "contentTitleFormat" }, configs.Select(c => c[0]));
		Assert.Equal("", configs[3][1]);
	}
}
