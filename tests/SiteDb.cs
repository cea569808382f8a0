using System;
using System.Data;
using System.IO;
using System.Web;
using VELVOZO.DAL;

// A fresh site database made from stubs/site.sql, where the site's connection string finds it,
// and a request context for the code that reads the host's HttpContext.
static class SiteDb {
	public static DbHelper Create() {
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
		// Marked as the ASP.NET application at the checkout's root, Mono reads the site's web.config
		// while an HttpContext is set.
		AppDomain.CurrentDomain.SetData(".appPath", root);
		AppDomain.CurrentDomain.SetData(".appVPath", "/");
		AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
		AppDomain.CurrentDomain.SetData("DataDirectory", dir);
		HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
		string sql = Path.Combine(root, "stubs", "site.sql");
		DbHelper db = DBPicker.GetDBHelper();
		db.ExecuteNonQuery(CommandType.Text, File.ReadAllText(sql));
		return db;
	}
}
