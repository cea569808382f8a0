// Stand-in for the content site's page base classes, which are not in this repository: a page
// with the site's data helper, closed by the page's own Page_Unload.
using System;
using System.Web.UI;
using VELVOZO.DAL;
using VELVOZO.Model;

namespace VELVOZO.Pages {
	public class BasePage : Page {
		protected DbHelper dbHelper = DBPicker.GetDBHelper();

		public virtual void Page_Unload(object sender, EventArgs e) {
		}
	}
}

namespace AlleNex.Pages {
	public class BasePage : VELVOZO.Pages.BasePage {
		protected ConfigInfo config = new ConfigInfo();
	}
}
