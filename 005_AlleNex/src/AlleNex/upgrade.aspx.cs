/*
 * Upgrades an existing database's schema and stored settings when an administrator presses one
 * button. Page_Load hides both result panels and, on the first request, adds a client-side
 * doupgrade call to the submit button. Submit_OnClick first checks whether aclass already has a
 * staticPages column and, if so, shows the "upgraded" panel and stops. Otherwise it rewrites the
 * serialized config Hashtable, runs a fixed sequence of ALTER, CREATE and UPDATE statements
 * through the shared dbHelper, inserts a style filled by GetStyleValue, and shows the "over"
 * panel. Page_Unload closes the dbHelper connection at the end of every request.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.IO;

using AlleNex.Pages;
using AlleNex.Model;
using AlleNex.DAL;

namespace AlleNex {
	public class Upgrade:BasePage {
		/// <summary>
		/// These tables act as panels: readme is the starting view, over marks a finished run, and
		/// upgraded marks a schema that already had the new column.
		/// </summary>
		public HtmlTable readme, over, upgraded;
		public Button submit;
		public Literal msg;
		/// <summary>
		/// Read with int.Parse partway through Submit_OnClick, so the text must be a whole number
		/// or the run stops at that step, after the earlier statements have already executed.
		/// </summary>
		public TextBox uploadPerday;
		/// <summary>
		/// When checked, the inserted style becomes the only default and is assigned to every
		/// aclass row.
		/// </summary>
		public CheckBox velvozoStyle;
		
		public void Page_Load(object sender, EventArgs e) {
			// Both result panels are hidden on every request, so after a postback only the panel
			// that Submit_OnClick turns on is shown.
			over.Visible = false;
			upgraded.Visible = false;
			if(!Page.IsPostBack){
				// The script call is appended after any onclick text already present. This happens
				// only on the initial non-postback request.
				AttributeCollection attrs = submit.Attributes;
				attrs["onclick"] = attrs["onclick"] + "doupgrade(this);";
			}
		}
		
		public override void Page_Unload(object sender, EventArgs e) {
			dbHelper.CloseConnection();
		}
		
		public void Submit_OnClick(object sender, EventArgs e) {
			// ScriptTimeout is in seconds: 3600*100 = 360000 s, which is 100 hours, so the long
			// run of schema changes is not cut off by the request timeout.
			Server.ScriptTimeout = 3600*100;
			string SQL;
			
			DataSet RSet = new DataSet();
			// Only the column list is needed. The lowercase comparison finds staticpages in any
			// casing, and its presence means this upgrade already ran, because the column is added
			// further down.
			SQL = "select top 1 * from aClass";
			dbHelper.AdapterFill(RSet, CommandType.Text, SQL);
			DataTable RSet_Table = RSet.Tables[0];
			foreach (DataColumn col in RSet_Table.Columns)
				if(col.ColumnName.ToLower()=="staticpages"){
					upgraded.Visible = true;
					readme.Visible = false;
					return;
				}
			// Clearing the DataSet lets it be reused for the aGatherRule rows later.
			RSet.Reset();
			
			//修改config
			SQL = "select config from Aconfig ";
			IDataReader dr = dbHelper.ExecuteReader(CommandType.Text, SQL);
			
			if(dr.Read()) {
				// The config column holds one binary-serialized Hashtable. The reader is closed
				// before the update, so the connection is free for the next command.
				Hashtable htConfig = (Hashtable)Serialize.BinDeserializeObject((byte[])dr["config"]);
				dr.Close();
				htConfig["titleImgCrop"] = true;
				htConfig["sideAd"]="";
				htConfig["topAd"]="";
				htConfig["footAd"]="";
				htConfig["downSwf"]=false;
				// Removing a key that is absent from a Hashtable does nothing, so this line is
				// harmless on a config that never had loginVerify.
				htConfig.Remove("loginVerify");
				htConfig["newHours1"]=12;
				htConfig["newHours2"]=24;
				htConfig["newHours3"]=48;
				htConfig["popMenu"]=true;
				htConfig["headlineImgWidth"]=120;

				OleDbParameter[] prams = {
					new OleDbParameter("@config", OleDbType.Binary)
				};
				// There is no WHERE clause, so every aconfig row receives this same serialized
				// table.
				SQL = "update aconfig set config=@config";
				prams[0].Value = Serialize.BinSerializeObject(htConfig);
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL, prams);
			} else
				dr.Close();
			dr = null;

			//添加静态化相关字段
			SQL = "alter table aclass add staticPages int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			// All rows are reset to 0 first, then rows with onepage 1 or -1 become 1; for example
			// onepage 0 gives 0 and onepage -1 gives 1. This must run before onepage is dropped,
			// because the values come from that column.
			SQL = "update aclass set staticPages=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			SQL = "update aclass set staticPages=1 where onepage in (1,-1)";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			SQL = "alter table aclass drop column onepage";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			//添加广告相关表
			SQL = "alter table aclass add sideAd ntext null, topAd ntext null, footAd ntext null, newsSideAd ntext null, newsTopAd ntext null, newsFootAd ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			SQL = "create table aAdvGroup (";
			SQL += "gid int identity(1,1) not null constraint PK_aAdvGroup primary key, ";
			SQL += "gname nvarchar(100) null, ";
			SQL += "width int default 0, ";
			SQL += "height int default 0, ";
			SQL += "css ntext null )";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			SQL = "create table aAdvs (";
			SQL += "id int identity(1,1) not null constraint PK_aAdvs primary key, ";
			SQL += "name nvarchar(100) null, ";
			SQL += "code ntext null, ";
			SQL += "weight int default 0, ";
			SQL += "groupid int default 0, ";
			SQL += "hits int default 0 )";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			//添加栏目ip过滤
			SQL = "alter table aclass add permitIp ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			//添加每天文件上传数限制
			SQL = "alter table groups add uploadPerday int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			// Every group gets the same limit; for example, the text "5" yields "update groups set
			// uploadPerday = 5".
			SQL = "update groups set uploadPerday = " + int.Parse(uploadPerday.Text);
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			SQL = "create table uploadLog (";
			SQL += "id int identity(1,1) not null constraint PK_uploadLog primary key, ";
			SQL += "userid int default 0, ";
			// config.SqlVersion picks getdate() for SQL Server and now() otherwise. The same flag
			// gates the SQL Server-only statements further down.
			SQL += "uploadDate datetime default " + (config.SqlVersion ? "getdate()," : "now(),");
			SQL += "num int default 0 )";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			
			//添加模板风格
			if(velvozoStyle.Checked) {
				// All existing styles lose their default flag first, so the style inserted next is
				// the only default.
				SQL = "update style set isdefault=0";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			}
				
			AlleNex.DAL.Style styleDAO = new AlleNex.DAL.Style(dbHelper);
			AlleNex.Model.StyleInfo styleInfo = new AlleNex.Model.StyleInfo();
			styleInfo.Name = "iwms风格";
			styleInfo.Path = "style/velvozo/";
			styleInfo.Default = velvozoStyle.Checked;
			GetStyleValue(styleInfo);
			styleDAO.Insert(styleInfo);
		
			styleDAO = null;
			styleInfo = null;
			if(velvozoStyle.Checked) {
				int styleId = 0;
				// Relies on the row just inserted having the highest id in style.
				SQL = "select max(id) from style";
				styleId = (int)dbHelper.ExecuteScalar(CommandType.Text, SQL);
				SQL = "update aclass set styleid=" + styleId;
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			}
			
			//调整字段值
			if(config.SqlVersion) {
				SQL = "alter table aclass alter column logo nvarchar(2000) null";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			}
			
			SQL = "alter table groups alter column allowSorts ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			//为Sql2000把datetime字段缺省值的修改
			if(config.SqlVersion) {
				// Each batch finds the default constraint on a datetime column through syscolumns
				// and sysobjects, matched by a name starting with DF. It drops that constraint
				// with dynamic SQL, because the name is generated and not known in advance. It
				// then re-adds a getdate() default under a fixed name. The five batches below
				// repeat this pattern for other tables and columns.
				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('article') and b.id=a.cdefault and a.name='dateandtime' and b.name like 'DF%' 
exec('alter table article drop constraint '+@name) 
alter table article alter column dateandtime datetime 
alter table article add constraint [DF__article__dateandtime] default getdate() for dateandtime";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('member') and b.id=a.cdefault and a.name='adddate' and b.name like 'DF%' 
exec('alter table member drop constraint '+@name) 
alter table member alter column adddate datetime 
alter table member add constraint [DF__member__adddate] default getdate() for adddate";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('atopic') and b.id=a.cdefault and a.name='topictime' and b.name like 'DF%' 
exec('alter table atopic drop constraint '+@name) 
alter table atopic alter column topictime datetime 
alter table atopic add constraint [DF__atopic__topictime] default getdate() for topictime";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('const') and b.id=a.cdefault and a.name='hitday' and b.name like 'DF%' 
exec('alter table const drop constraint '+@name) 
alter table const alter column hitday datetime 
alter table const add constraint [DF__const__hitday] default getdate() for hitday";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('const') and b.id=a.cdefault and a.name='hitweek' and b.name like 'DF%' 
exec('alter table const drop constraint '+@name) 
alter table const alter column hitweek datetime 
alter table const add constraint [DF__const__hitweek] default getdate() for hitweek";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

				SQL = @"declare @name varchar(50) 
select @name=b.name from syscolumns a,sysobjects b where a.id=object_id('remark') and b.id=a.cdefault and a.name='dateandtime' and b.name like 'DF%' 
exec('alter table remark drop constraint '+@name) 
alter table remark alter column dateandtime datetime 
alter table remark add constraint [DF__remark__dateandtime] default getdate() for dateandtime";
				dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			}

			//创建索引
			SQL = "create index dateandtime on article (dateandtime asc, articleid asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			// The existing classid index is dropped before being recreated under the same name,
			// with classid ascending.
			SQL = "drop index classid on article";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			SQL = "create index classid on article (classid asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			SQL = "create index title on article (title asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			//采集高级选项
			SQL = "alter table aGatherRule add orderId int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			SQL = "create index orderId on aGatherRule (orderId asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);
			SQL = "select * from aGatherRule";
			dbHelper.AdapterFill(RSet, CommandType.Text, SQL);
			// Rules are numbered 1..n in the order the select returns them; for example, three
			// rules get 1, 2 and 3. AdapterUpdate writes them back using the same select text.
			for(int i=0;i<RSet.Tables[0].Rows.Count;i++)
				RSet.Tables[0].Rows[i]["orderId"] = i+1;
			dbHelper.AdapterUpdate(RSet, CommandType.Text, SQL);
			RSet.Reset();

			//创建采集规则表
			SQL = "create table aGatherDbRule (";
			SQL += "id int identity(1,1) not null constraint PK_aGatherDbRule primary key, ";
			SQL += "name nvarchar(100) null, ";
			SQL += "dbString nvarchar(255) null, ";
			SQL += "tableName nvarchar(100) null, ";
			SQL += "titleColumn nvarchar(100) null, ";
			SQL += "contentColumn nvarchar(100) null, ";
			SQL += "dateColumn nvarchar(100) null, ";
			SQL += "authorColumn nvarchar(100) null, ";
			SQL += "sourceColumn nvarchar(100) null, ";
			SQL += "hitColumn nvarchar(100) null, ";
			SQL += "orderColumn nvarchar(100) null, ";
			SQL += "gatherNum int default 0, ";
			SQL += "pageTag nvarchar(100) null, ";
			SQL += "filter nvarchar(100) null,  ";
			SQL += "orderAsc bit default 0, ";
			SQL += "passed bit default 0) ";
			dbHelper.ExecuteNonQuery(CommandType.Text, SQL);

			// Reached only when every statement above succeeded; any exception earlier leaves the
			// readme panel showing.
			over.Visible = true;
			readme.Visible = false;
		}
		
		/// <summary>
		/// Sets every picture field to an empty string and every CSS field to a class name. Only
		/// the day-hot, headline, image-news and sort-nav blocks get non-empty class names; all
		/// other blocks stay empty.
		/// </summary>
		private void GetStyleValue(AlleNex.Model.StyleInfo style) {
			style.PicMember = "";
			style.CssMember = "";
			style.PicDayHot = "";
			style.CssDayHot = "dayhot";
			style.PicWeekHot = "";
			style.CssWeekHot = "";
			style.PicHot = "";
			style.CssHot = "";
			style.PicSiteInfo = "";
			style.CssSiteInfo = "";
			style.PicSiteMap = "";
			style.CssSiteMap = "";
			style.PicPoll = "";
			style.CssPoll = "";
			style.PicLink = "";
			style.CssLink = "";
			style.PicHeadline = "";
			style.CssHeadline = "headline";
			style.PicImgNews = "";
			style.CssImgNews = "imgnews";
			style.PicSortNav = "";
			style.CssSortNav = "sortnav";
			style.PicHotNews = "";
			style.CssHotNews = "";
			style.PicTopic = "";
			style.CssTopic = "";
			style.PicLeftNav = "";
			style.CssLeftNav = "";
			style.PicSearch = "";
			style.CssSearch = "";
			style.PicModify = "";
			style.CssModify = "";
			style.PicActive = "";
			style.CssActive = "";
			style.PicReg = "";
			style.CssReg = "";
			style.PicFindPass = "";
			style.CssFindPass = "";
			style.PicLogin = "";
			style.CssLogin = "";
			style.PicProfile = "";
			style.CssProfile = "";
			style.PicMemberNews = "";
			style.CssMemberNews = "";
			style.PicMail = "";
			style.CssMail = "";
			style.PicRelate = "";
			style.CssRelate = "";
			style.PicRemarks = "";
			style.CssRemarks = "";
			style.PicRemark = "";
			style.CssRemark = "";
			style.PicReadNews = "";
			style.CssReadNews = "";
		}
	}
}
