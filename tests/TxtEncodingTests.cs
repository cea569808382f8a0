/*
 * Checks the TxtEncoding tool in two ways. First, the form's convert handler rewrites the site's
 * files between GB2312 and UTF-8 and updates their charset declarations. Second,
 * TxtFileEncoding.GetEncoding tells a file's encoding from its byte order mark. The form test
 * builds a temporary site and reads each message box's text through FormHelper.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using TxtEncoding;
using valsavan;
using Xunit;

public class TxtEncodingTests {
	/// <summary>
	/// Code page 936, whose WebName is gb2312.
	/// </summary>
	static readonly Encoding Gb2312 = Encoding.GetEncoding(936);

	[Fact]
	public void ConvertsTheSiteToUtf8AndBack() {
		string site = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string tool = Path.Combine(site, "tool");
		string nested = Path.Combine(site, "template", "default");
		Directory.CreateDirectory(tool);
		Directory.CreateDirectory(nested);
		string page = Path.Combine(site, "index.aspx");
		string config = Path.Combine(site, "web.config");
		string inc = Path.Combine(nested, "head.inc");
		string skipped = Path.Combine(tool, "skipped.aspx");
		File.WriteAllText(page, "<meta charset=\"gb2312\" />首页", Gb2312);
		File.WriteAllText(config, "<?xml version=\"1.0\" encoding=\"gb2312\"?><add key=\"charset\" value=\"gb2312\" />", Gb2312);
		File.WriteAllText(inc, "<meta content=\"text/html; charset=gb2312\" />栏目", Gb2312);
		File.WriteAllText(skipped, "未列出的目录", Gb2312);
		string open = Path.Combine(site, "note.htm");
		File.WriteAllText(open, "说明", Encoding.Unicode);

		string cwd = Directory.GetCurrentDirectory();
		// The tool is run from the site's tool folder. The current directory is process-wide, so
		// it is restored in finally.
		Directory.SetCurrentDirectory(tool);
		// note.htm is UTF-16 and held open for reading only, and it is not among the three
		// converted files.
		var held = new FileStream(open, FileMode.Open, FileAccess.Read, FileShare.Read);
		try {
			var form = new MainForm();
			Assert.Equal("已成功转换 3 个文件为utf-8编码", FormHelper.Click(form, "Bt_convClick"));
			Assert.Equal(Encoding.UTF8, TxtFileEncoding.GetEncoding(page));
			Assert.Equal("<meta charset=\"utf-8\" />首页", File.ReadAllText(page));
			Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><add key=\"charset\" value=\"utf-8\" />", File.ReadAllText(config));
			Assert.Equal("<meta content=\"text/html; charset=utf-8\" />栏目", File.ReadAllText(inc));
			// The file in the tool folder keeps its GB2312 text.
			Assert.Equal("未列出的目录", File.ReadAllText(skipped, Gb2312));

			FormHelper.Field<RadioButton>(form, "rb_gb2312").Checked = true;
			Assert.Equal("已成功转换 3 个文件为gb2312编码", FormHelper.Click(form, "Bt_convClick"));
			Assert.Equal("<?xml version=\"1.0\" encoding=\"gb2312\"?><add key=\"charset\" value=\"gb2312\" />", File.ReadAllText(config, Gb2312));
			Assert.Equal("<meta content=\"text/html; charset=gb2312\" />栏目", File.ReadAllText(inc, Gb2312));
			// Converting back writes no byte order mark, so the first byte is the tag's <.
			Assert.Equal((byte)'<', File.ReadAllBytes(page)[0]);
			Assert.Equal("<meta charset=\"gb2312\" />首页", File.ReadAllText(page, Gb2312));
		} finally {
			held.Close();
			Directory.SetCurrentDirectory(cwd);
		}
	}

	[Theory]
	[InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }, "utf-8")]
	[InlineData(new byte[] { 0xFF, 0xFE }, "utf-16")]
	[InlineData(new byte[] { 0xFF, 0xFE, 0xFF, 0x41 }, "gb2312")]
	[InlineData(new byte[] { 0xFE, 0xFF, 0x00, 0x41 }, "utf-16BE")]
	[InlineData(new byte[] { 0x41 }, "gb2312")]
	public void TellsTheEncodingByItsByteOrderMark(byte[] bytes, string webName) {
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, bytes);
		using (var fs = new FileStream(file, FileMode.Open)) {
			// The position is set to 1 first. The mark is still read from the start, and the
			// position is given back as it was.
			fs.Position = 1;
			Assert.Equal(webName, TxtFileEncoding.GetEncoding(fs).WebName);
			Assert.Equal(1, fs.Position);
		}
	}
}
