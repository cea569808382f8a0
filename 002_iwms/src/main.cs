/*
 * Gives the user a small window to pick a site folder, then upgrades that folder's template pages,
 * its language XML and, when enabled, its style sheets in place. Bt_pathClick fills tb_path, and
 * Bt_upgradeClick reads that text as its only input. It derives the template, language and style
 * paths from it, then runs the template pass, LangUpgrade and CssUpgrade in that order. Each
 * template page goes through the page-specific Temp* methods whose class marker it contains, then
 * through TempUpgrade, and is rewritten only if its text changed. TxtFileEncoding guesses a text
 * file's encoding from its byte-order mark, so style sheets can be decoded before they are
 * rewritten as UTF-8.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Resources;
using System.Reflection;
using System.Xml;
using TxtEncoding;

namespace iwms模板升级
{
	/// <summary>
	/// Holds the designer-built controls and all upgrade logic; every file edit runs synchronously
	/// on the UI thread inside Bt_upgradeClick.
	/// </summary>
	public class MainForm : Form
	{
		private Label label1;
		private Button bt_upgrade;
		private TextBox tb_path;
		private FolderBrowserDialog fbd_path;
		private Button bt_path;
		
		public MainForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		/// <summary>
		/// Windows Forms, and the FolderBrowserDialog shown from Bt_pathClick, need a
		/// single-threaded apartment on the main thread.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new MainForm());
		}
		
		void InitializeComponent()
		{
			this.bt_path = new System.Windows.Forms.Button();
			this.fbd_path = new System.Windows.Forms.FolderBrowserDialog();
			this.tb_path = new System.Windows.Forms.TextBox();
			this.bt_upgrade = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// bt_path
			// 
			this.bt_path.Location = new System.Drawing.Point(272, 16);
			this.bt_path.Name = "bt_path";
			this.bt_path.Size = new System.Drawing.Size(32, 23);
			this.bt_path.TabIndex = 2;
			this.bt_path.Text = "...";
			this.bt_path.Click += new System.EventHandler(this.Bt_pathClick);
			// 
			// fbd_path
			// 
			this.fbd_path.ShowNewFolderButton = false;
			// 
			// tb_path
			// 
			this.tb_path.Location = new System.Drawing.Point(112, 16);
			this.tb_path.Name = "tb_path";
			this.tb_path.Size = new System.Drawing.Size(144, 21);
			this.tb_path.TabIndex = 1;
			this.tb_path.TabStop = false;
			// 
			// bt_upgrade
			// 
			this.bt_upgrade.Location = new System.Drawing.Point(71, 48);
			this.bt_upgrade.Name = "bt_upgrade";
			this.bt_upgrade.Size = new System.Drawing.Size(194, 23);
			this.bt_upgrade.TabIndex = 3;
			this.bt_upgrade.Text = "升级5.4版模板风格语言包到6.0";
			this.bt_upgrade.Click += new System.EventHandler(this.Bt_upgradeClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "请选择iwms目录";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(320, 96);
			this.Controls.Add(this.bt_upgrade);
			this.Controls.Add(this.bt_path);
			this.Controls.Add(this.tb_path);
			this.Controls.Add(this.label1);
			this.Name = "MainForm";
			this.Text = "iwms模板风格语言包升级工具";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		
		
		// 选择目录点击事件
		void Bt_pathClick(object sender, EventArgs e)
		{
			// Starting the dialog at the folder already typed lets the user adjust an earlier
			// choice; an empty box leaves the dialog at its default start.
			if (tb_path.Text != "")
			{
				fbd_path.SelectedPath = tb_path.Text;
			}
			DialogResult DiaRes = fbd_path.ShowDialog();
			if (DiaRes == DialogResult.OK)
			{
				// Only an OK result updates the box, so cancelling keeps the previous path.
				tb_path.Text = fbd_path.SelectedPath;
			}
		}
		
		
		// 主要程序
		void Bt_upgradeClick(object sender, EventArgs e)
		{
			// 环境变量设置
			bool UpTemp = true;// 是否升级模板
			// These flags pick which passes run; as set, templates and the language pack are
			// upgraded and style sheets are not.
			bool UpCss = false;// 是否升级风格
			bool UpLang = true;// 是否升级语言包
			
			// 目录是否选择
			if (tb_path.Text == "")
			{
				MessageBox.Show("请选择iwms目录", "发生错误", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return;
			}
			// iwms目录是否存在
			if (! Directory.Exists(tb_path.Text))
			{
				MessageBox.Show("你选择的iwms目录不存在", "发生错误", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return;
			}
			// 相关目录是否存在
			string tempPath, langPath, stylePath;
			// A separator is appended only when the text lacks one, so a folder typed as X\ or as
			// X both give X\template and X\language\language.xml.
			if (tb_path.Text[tb_path.Text.Length-1] == '\\')
			{
				tempPath = tb_path.Text + "template";
				langPath = tb_path.Text + "language\\language.xml";
				stylePath = tb_path.Text + "style";
			}
			else
			{
				tempPath = tb_path.Text + "\\template";
				langPath = tb_path.Text + "\\language\\language.xml";
				stylePath = tb_path.Text + "\\style";
			}
			
			// 模板
			if (UpTemp && Directory.Exists(tempPath))
			{
				// Only the top level of template is scanned. A missing folder is skipped.
				string[] tf = Directory.GetFiles(tempPath, "*.aspx");
				// Each page is read as UTF-8, and each marker check runs on text already changed
				// by earlier steps, so a page holding several markers goes through each matching
				// method in turn.
				for (int i = 0; i < tf.Length; i++)
				{
					StreamReader sr = new StreamReader(tf[i], Encoding.UTF8);
					string con, con_ori;
					con = sr.ReadToEnd();
					sr.Close();
					
					con_ori = con;
					if (con.IndexOf("=\"VELVOZO.Pages.Default\"")>0)
					{
						con = TempUpgradeIndex(con);
					}
					if (con.IndexOf("=\"VELVOZO.Pages.List\"")>0)
					{
						con = TempUpgradeSort(con);
					}
					if (con.IndexOf("=\"VELVOZO.Pages.Show\"")>0)
					{
						con = TempUpgradeShow(con);
					}
					if (con.IndexOf("=\"VELVOZO.Pages.TopicNews\"")>0)
					{
						con = TempUpgradeTopic(con);
					}
					con = TempUpgrade(con);
					// Writing back only changed pages leaves untouched files, and their
					// timestamps, as they were; the rewrite uses UTF-8 with a byte-order mark.
					if (con != con_ori)
					{
						StreamWriter sw = new StreamWriter(tf[i], false, Encoding.UTF8);
						sw.Write(con);
						sw.Close();
					}
				}
			}
			
			// 语言包
			if (UpLang)
			{
				// LangUpgrade itself returns without change when language.xml is absent.
				LangUpgrade(langPath);
			}
			
			// 风格
			if (UpCss)
			{
				CssUpgrade(stylePath);
			}
			MessageBox.Show("模板、风格及语言包已成功升级", "操作成功", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
		
		#region 模板升级
		// 通用
		string TempUpgrade(string con)
		{
			// The Use flag gates the rewrite; while it is false the page text comes back unchanged
			// and the replacements below are not applied.
			bool Use = false;
			if (! Use) {return con;}
			string tCon;
			tCon = con;
			
			// 文档类型
			tCon = tCon.Replace("XHTML 1.0 Strict//EN", "XHTML 1.0 Transitional//EN");
			// 语言
			tCon = tCon.Replace(" lang=\"<%=config.Charset%>\">", " lang=\"zh\">");
			// navclass.inc
			tCon = tCon.Replace("inc/navclass.aspx", "inc/navclass.inc");
			return tCon;
		}
		
		// 首页
		string TempUpgradeIndex(string con)
		{
			bool Use = false;
			if (! Use) {return con;}
			string tCon;
			string s, r;
			tCon = con;
			
			s = "$(function(){velvozo.logForm()})";
			r = "";
			tCon = tCon.Replace(s,r);
			
			// Singleline lets .+? span lines; the lazy capture stops at the first </div> that is
			// followed by an empty oRollV2 div, and the whole pair is replaced by the captured
			// inner markup.
			s = @"<div id=""oRollV1"">(?<func>.+?)</div><div id=""oRollV2"">\s*</div>";
			r = "${func}";
			tCon = Regex.Replace(tCon, s, r, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			return tCon;
		}
		
		// 内容页
		string TempUpgradeShow(string con)
		{
			// Use is true here, so this replacement takes effect on show pages: every literal
			// remark link becomes a GetUrlRemark call.
			bool Use = true;
			if (! Use) {return con;}
			string tCon;
			string s, r;
			tCon = con;
			
			s = "remark.aspx?id=<%=articleID%>";
			r = "<%=GetUrlRemark(articleID)%>";
			tCon = tCon.Replace(s,r);
			
			return tCon;
		}
		
		// 专题
		string TempUpgradeTopic(string con)
		{
			bool Use = false;
			if (! Use) {return con;}
			string tCon;
			string s, r;
			tCon = con;
			
			// The pattern runs lazily from a <table opening tag to the first closing Repeater tag,
			// then optional whitespace and </table>. The matched table is replaced by a list whose
			// rpTopic Repeater renders each item as an li with a date and a title.
			s = @"<table[^>]+?>\s*<asp:Repeater id=""rpTopic"".+?</asp:Repeater>\s*?</table>";
			r = @"<ul class=""nl"">
<asp:Repeater id=""rpTopic"" runat=""server"" >
<ItemTemplate>
<li<%#NewsLock((System.Data.DataRowView)Container.DataItem) ? "" class='lock'"" : """"%>><div class=""dateR <%#(DateTime)DataBinder.Eval(Container.DataItem,""dateandtime"")<DateTime.Now.Date ? ""gray"" : ""time""%>""><%#String.Format (""{0:MM-dd}"",DataBinder.Eval(Container.DataItem,""dateandtime""))%></div><%#NewsTitle((System.Data.DataRowView)Container.DataItem, 33)%></li>
</ItemTemplate>
</asp:Repeater>
</ul>";
			tCon = Regex.Replace(tCon,s,r,RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			return tCon;
		}
		
		
		// 栏目页
		string TempUpgradeSort(string con)
		{
			bool Use = false;
			if (! Use) {return con;}
			string s, r;
			string tCon;
			
			// The optional "&nbsp; " is consumed and written back inside the left div, so it
			// appears once.
			s = @"(&nbsp; )?<%=StepPath\(\)%>";// nbsp;可能存在
			r = @"<div style=""width:40%;float:left;"">&nbsp; <%=StepPath()%></div>
	<div style=""width:60%;float:right;"">
	<marquee class=""bulletin"" onmouseover=""this.stop()"" onmouseout=""this.start()"" scrollamount=""1"" scrolldelay=""4"" width=""95%"">
	<%=GetBulletin(""h"",false,sortID)%>
	</marquee>
	</div>";
			tCon = Regex.Replace(con,s,r, RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
			return tCon;
		}
		#endregion
		
		#region 语言包升级
		void LangUpgrade(string path)
		{
			if (! File.Exists(path)){return;}
			// 打开Xml文档
			XmlDocument xd = new XmlDocument();
			// With no resolver, loading does not fetch external DTDs or entities that the file
			// references.
			xd.XmlResolver = null;
			xd.Load(path);
			
			// 编码设置
			if (xd.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
			{
				// Setting the declared encoding matters because XmlDocument.Save writes the file
				// in the encoding its declaration names.
				XmlDeclaration declaration = (XmlDeclaration)xd.FirstChild;
				declaration.Encoding = "utf-8";
			}
			
			// 添加漏掉的节点
			XmlAddNode(xd, "/languagePack", "imglist.aspx", "");
			// The parent is added first because XmlAddNode does nothing when its xpath finds no
			// node, so this child depends on the previous call.
			XmlAddNode(xd, "/languagePack/imglist.aspx", "html_title_pic", "图片");
			
			// admin_softadd.aspx上移
			XmlAddNode(xd, "/languagePack", "membersoftadd.aspx", "");
			// membersoftadd.aspx exists at this point because of the call above, and both nodes
			// must be present for the copy loop.
			XmlNode nd_saa = xd.SelectSingleNode("/languagePack/admin_softadd.aspx");
			XmlNode nd_msa = xd.SelectSingleNode("/languagePack/membersoftadd.aspx");
			// 添加到上个节点
			foreach (XmlNode ndc in nd_saa.ChildNodes)
			{
				// Each child is cloned because appending the node itself would move it out of the
				// collection being iterated. The originals stay in place, and children that
				// membersoftadd.aspx already has are not added again.
				if (nd_msa[ndc.Name] == null)
					nd_msa.AppendChild(ndc.Clone());
			}
			// Runs after the copy, so an html_title taken from admin_softadd.aspx is overwritten
			// as well; if no such node exists, nothing happens.
			XmlNodeTextChange(xd, "/languagePack/membersoftadd.aspx/html_title", "推荐软件");
			
			// 保存文件
			xd.Save(path);
		}
		
		/// <summary>
		/// Removes only the first node the xpath selects; nothing happens when there is no match.
		/// </summary>
		void XmlRemoveNode(XmlDocument xd, string xpath)
		{
			XmlNode tnd = xd.SelectSingleNode(xpath);
			if (tnd != null)
			{
				tnd.ParentNode.RemoveChild(tnd);
			}
		}
		
		/// <summary>
		/// The indexer tnd[name] finds the first child element with that name, and a missing parent
		/// makes the call a no-op.
		/// </summary>
		void XmlAddNode(XmlDocument xd, string xpath, string name, string text)
		{
			XmlNode tnd = xd.SelectSingleNode(xpath);
			// A node that is already there is not added again.
			if (tnd != null && tnd[name] == null)
			{
				XmlElement te = xd.CreateElement(name);
				te.InnerText = text;
				tnd.AppendChild(te);
			}
		}
		
		/// <summary>
		/// Replaces all content of the first match with plain text, which drops any child elements
		/// it had.
		/// </summary>
		void XmlNodeTextChange(XmlDocument xd, string xpath, string newText)
		{
			XmlNode nd = xd.SelectSingleNode(xpath);
			if (nd != null)
			{
				nd.InnerText = newText;
			}
		}
		#endregion
		
		#region 风格升级
		void CssUpgrade(string path)
		{
			bool Use = false;
			if (! Use) {return;}
			if (! Directory.Exists(path)){return;}
			// Only direct subfolders are visited: admin gets its c.css upgraded, msg is left
			// alone, and every other folder is treated as a site style with a style.css.
			string[] tDir = Directory.GetDirectories(path);
			for (int i = 0; i < tDir.Length; i++)
			{
				DirectoryInfo di = new DirectoryInfo(tDir[i]);
				if (di.Name == "admin")
				{
					CssUpgradeAdmin(tDir[i]+"\\c.css");
				}
				else if (di.Name == "msg")
				{
					// 不用管
				}
				else
				{
					CssUpgradeSite(tDir[i]+"\\style.css");
				}
			}
		}
		
		void CssUpgradeSite(string cssPath)
		{
			if (! File.Exists(cssPath)){return;}
			// The encoding is read from the byte-order mark so that non-UTF-8 sheets decode
			// correctly before they are rewritten as UTF-8.
			Encoding enc = TxtFileEncoding.GetEncoding(cssPath);
			StreamReader sr = new StreamReader(cssPath, enc);
			string con;	// 文件内容
			con = sr.ReadToEnd();
			sr.Close();
			
			string s, r;	// 搜索(正则表达式)、替换
			// Removes whole rules for the five listed classes, from the dot through the first
			// closing brace; Singleline lets the rule body span lines. A class name must be
			// followed by whitespace, so .cback{ is not matched but .cback { is.
			s = @"\.(cback|csel|cmenu|cmenuTop|cmenu2)\s+.+?}";
			r = "";
			con = Regex.Replace(con, s, r, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			
			ResourceManager resMan = new ResourceManager("iwms模板升级.UpgradeResource", Assembly.GetExecutingAssembly());
			// If the key is absent, GetString yields null and the concatenation appends nothing.
			con = con + resMan.GetString("siteCssAdd");
			
			StreamWriter sw = new StreamWriter(cssPath, false, Encoding.UTF8);
			sw.Write(con);
			sw.Close();
		}
		
		/// <summary>
		/// Follows the same steps as CssUpgradeSite for the admin sheet and differs only in
		/// appending adminCssAdd.
		/// </summary>
		void CssUpgradeAdmin(string cssPath)
		{
			if (! File.Exists(cssPath)){return;}
			Encoding enc = TxtFileEncoding.GetEncoding(cssPath);
			StreamReader sr = new StreamReader(cssPath, enc);
			string con;	// 文件内容
			con = sr.ReadToEnd();
			sr.Close();
			
			string s, r;	// 搜索(正则表达式)、替换
			s = @"\.(cback|csel|cmenu|cmenuTop|cmenu2)\s+.+?}";
			r = "";
			con = Regex.Replace(con, s, r, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
			
			ResourceManager resMan = new ResourceManager("iwms模板升级.UpgradeResource", Assembly.GetExecutingAssembly());
			con = con + resMan.GetString("adminCssAdd");
			
			StreamWriter sw = new StreamWriter(cssPath, false, Encoding.UTF8);
			sw.Write(con);
			sw.Close();
		}
		#endregion
	}
}


namespace TxtEncoding
{
	/// <summary>
	/// 判断Txt文件编码的类
	/// </summary>
	public class TxtFileEncoding
	{
		public TxtFileEncoding()
		{
		}
		
		/// <summary>
		/// Txt文件编码判断方法
		/// </summary>
		/// <param name="fileName">文件名绝对路径</param>
		/// <returns>Encoding</returns>
		public static Encoding GetEncoding(string fileName)
		{
			// Falls back to Encoding.Default when no byte-order mark is recognised.
			return GetEncoding(fileName, Encoding.Default);
		}
		
		/// <summary>
		/// Txt文件编码判断方法
		/// </summary>
		/// <param name="stream">文件流</param>
		/// <returns>Encoding</returns>
		public static Encoding GetEncoding(FileStream stream)
		{
			return GetEncoding(stream, Encoding.Default);
		}
		
		/// <summary>
		/// Txt文件编码判断方法
		/// </summary>
		/// <param name="fileName">文件名绝对路径</param>
		/// <returns>Encoding</returns>
		public static Encoding GetEncoding(string fileName, Encoding defaultEncoding)
		{
			// FileMode.Open throws if the file does not exist; the callers shown check for
			// existence first.
			FileStream fs = new FileStream(fileName, FileMode.Open);
			Encoding r = GetEncoding(fs, defaultEncoding);
			fs.Close();
			return r;
		}

		/// <summary>
		/// Txt文件编码判断方法
		/// </summary>
		/// <param name="stream">文件流</param>
		/// <returns>Encoding</returns>
		public static Encoding GetEncoding(FileStream stream, Encoding defaultEncoding)
		{
			Encoding targetEncoding = defaultEncoding;
			// Files shorter than two bytes cannot carry a mark, so they keep the default. Bytes
			// past the end stay zero, and zero matches none of the marks.
			if (stream != null && stream.Length >= 2)
			{
				//保存文件流的前4个字节
				byte byte1 = 0;
				byte byte2 = 0;
				byte byte3 = 0;
				byte byte4 = 0;
				//保存当前Seek位置
				long origPos = stream.Position;
				// Reading always starts at offset zero whatever the caller's position, and origPos
				// is restored afterwards so the caller's stream is left where it was.
				stream.Seek(0, SeekOrigin.Begin);

				int nByte = stream.ReadByte();
				byte1 = Convert.ToByte(nByte);
				byte2 = Convert.ToByte(stream.ReadByte());
				if (stream.Length >= 3)
				{
					byte3 = Convert.ToByte(stream.ReadByte());
				}
				if (stream.Length >= 4)
				{
					byte4 = Convert.ToByte(stream.ReadByte());
				}
				//根据文件流的前4个字节判断Encoding
				//Unicode {0xFF, 0xFE};
				//BE-Unicode {0xFE, 0xFF};
				//UTF8 = {0xEF, 0xBB, 0xBF};
				if (byte1 == 0xFE && byte2 == 0xFF)
				{
					targetEncoding = Encoding.BigEndianUnicode;
				}
				// Example: FF FE 41 00 selects Unicode, while FF FE FF selects nothing here and
				// keeps the default.
				if (byte1 == 0xFF && byte2 == 0xFE && byte3 != 0xFF)
				{
					targetEncoding = Encoding.Unicode;
				}
				// The three checks test different first bytes, so they can never both match and
				// their order does not decide between them.
				if (byte1 == 0xEF && byte2 == 0xBB && byte3 == 0xBF)
				{
					targetEncoding = Encoding.UTF8;
				}
				//恢复Seek位置       
				stream.Seek(origPos, SeekOrigin.Begin);
			}
			return targetEncoding;
		}
	}
}
