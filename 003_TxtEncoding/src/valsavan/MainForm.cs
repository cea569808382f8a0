/*
 * Rewrites web files in place between code page 936 (GB2312) and UTF-8. The button handler scans
 * the parent of the working directory without recursion, then scans a fixed list of its subfolders
 * with recursion. ConvDir filters files by extension and hands each one to ConvUtf8 or ConvGb2312,
 * depending on the checked radio button. Those methods use TxtFileEncoding to skip files not in
 * the source encoding, and each file they rewrite is counted in num.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using TxtEncoding;
namespace valsavan
{
	public class MainForm : Form
	{
		private Label lb_msg;
		private Button bt_conv;
		private int num;
		private RadioButton rb_utf8;
		private RadioButton rb_gb2312;
		
		public MainForm()
		{
			InitializeComponent();
		}
		
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new MainForm());
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			bt_conv = new Button();
			lb_msg = new Label();
			rb_utf8 = new RadioButton();
			rb_gb2312 = new RadioButton();
			SuspendLayout();
			bt_conv.Location = new Point(118,89);
			bt_conv.Name = "bt_conv";
			bt_conv.Size = new Size(75,23);
			bt_conv.TabIndex = 1;
			bt_conv.Text = "开始转换";
			bt_conv.Click += new EventHandler(Bt_convClick);
			lb_msg.ForeColor = Color.RoyalBlue;
			lb_msg.Location = new Point(24,16);
			lb_msg.Name = "lb_msg";
			lb_msg.Size = new Size(280,40);
			lb_msg.TabIndex = 0;
			lb_msg.Text = "转换为utf8编码后网站将能同时显示多种语言的文字。如果你的网站并非只有中文内容建议转换。";
			rb_utf8.Checked = true;
			rb_utf8.Location = new Point(36,49);
			rb_utf8.Name = "rb_utf8";
			rb_utf8.Size = new Size(104,24);
			rb_utf8.TabIndex = 2;
			rb_utf8.TabStop = true;
			rb_utf8.Text = "转换为utf-8";
			rb_gb2312.Location = new Point(157,49);
			rb_gb2312.Name = "rb_gb2312";
			rb_gb2312.Size = new Size(104,24);
			rb_gb2312.TabIndex = 3;
			rb_gb2312.Text = "还原为gb2312";
			AutoScaleBaseSize = new Size(6,14);
			ClientSize = new Size(320,137);
			Controls.Add(rb_gb2312);
			Controls.Add(rb_utf8);
			Controls.Add(bt_conv);
			Controls.Add(lb_msg);
			Name = "MainForm";
			Text = "velvozo 转换为utf8编码";
			ResumeLayout(false);
		}
		void Bt_convClick(object sender, EventArgs e)
		{
			this.num = 0;
			string[] dirs = {
				"inc","language","styleedit","template","tiny_mce","wbtextbox","style"
			};
			string thispath = System.IO.Directory.GetParent(System.IO.Directory.GetCurrentDirectory()).ToString();
			ConvDir(thispath,false);
			foreach (var dir in dirs)
			{
				ConvDir(thispath+"\\"+dir,true);
			}
			MessageBox.Show("已成功转换 "+this.num+" 个文件为"+
			                (this.rb_utf8.Checked?"utf-8":"gb2312")+"编码",
			                "转换成功",
			                MessageBoxButtons.OK,
			                MessageBoxIcon.Information,
			                MessageBoxDefaultButton.Button1);
		}
		void ConvDir(string dir ,bool convChild)
		{
			if(!Directory.Exists(dir)) return;
			string[] files ;
			string[] flts = {
				"*.config","*.aspx","*.asax","*.inc", "*.js","*.htm" , "*.html","*.xml","*.xsl"
			};
			foreach (var flt in flts) {
				// On Windows a three-letter pattern such as *.htm also matches .html files, so
				// those files are visited twice. In the UTF-8 direction the second visit finds the
				// mark written by the first and returns false, so num is not doubled.
				files = Directory.GetFiles(dir,flt);
				foreach (string path in files) {
					if(this.rb_utf8.Checked ? ConvUtf8(path) : ConvGb2312(path))
						this.num++;
				}
			}
			if(!convChild) return;
			string[] childs = Directory.GetDirectories(dir);
			foreach (string child in childs) {
				ConvDir(child,true);
			}
		}
		bool ConvUtf8(string path)
		{
			if(!File.Exists(path)) return false;
			// Only files with no recognised byte-order mark qualify, and only when the default
			// encoding's WebName is gb2312.
			if(TxtFileEncoding.GetEncoding(path).WebName!="gb2312") return false;
			StreamReader s_read_st=new StreamReader(path,Encoding.GetEncoding(936));
			string strTextTemp=s_read_st.ReadToEnd();
			s_read_st.Close();
			// Paths containing .config after the first character, such as web.config, also have
			// value= settings rewritten. For example, charset="GB2312" becomes charset="utf-8":
			// case is ignored and $1 keeps the optional quote.
			if(path.LastIndexOf(".config")>0)
				strTextTemp = Regex.Replace(strTextTemp,@"((charset|encoding|value)=['""]?)gb2312",
				                            "$1utf-8",RegexOptions.IgnoreCase|RegexOptions.Multiline);
			else
				strTextTemp = Regex.Replace(strTextTemp,@"((charset|encoding)=['""]?)gb2312",
				                            "$1utf-8",RegexOptions.IgnoreCase|RegexOptions.Multiline);
			
			// Encoding.UTF8 writes a byte-order mark, which is what lets TxtFileEncoding recognise
			// the file as UTF-8 on a later run.
			StreamWriter s_write_st=new StreamWriter(path,false,Encoding.UTF8);
			s_write_st.Write(strTextTemp);
			s_write_st.Close();
			return true;
		}
		
		bool ConvGb2312(string path)
		{
			if(!File.Exists(path)) return false;
			if(TxtFileEncoding.GetEncoding(path).WebName!="utf-8") return false;
			StreamReader s_read_st=new StreamReader(path,Encoding.UTF8);
			string strTextTemp=s_read_st.ReadToEnd();
			s_read_st.Close();
			if(path.LastIndexOf(".config")>0)
				strTextTemp = Regex.Replace(strTextTemp,@"((charset|encoding|value)=['""]?)utf-8",
				                            "$1gb2312",RegexOptions.IgnoreCase|RegexOptions.Multiline);
			else
				strTextTemp = Regex.Replace(strTextTemp,@"((charset|encoding)=['""]?)utf-8",
				                            "$1gb2312",RegexOptions.IgnoreCase|RegexOptions.Multiline);
			
			// Code page 936 has no byte-order mark, so detection of the rewritten file falls back
			// to the default encoding.
			StreamWriter s_write_st=new StreamWriter(path,false,Encoding.GetEncoding(936));
			s_write_st.Write(strTextTemp);
			s_write_st.Close();
			return true;
		}
	}
}
