// Stand-in for the content site's models, which are not in this repository: its settings, read
// from web.config, and a style row.
using System.Configuration;

namespace VELVOZO.Model {
	public class ConfigInfo {
		public static string Ver = ConfigurationManager.AppSettings["Ver"];
		public static bool VelvozoPause;
		// True on SQL Server, false on Access.
		public bool SqlVersion = bool.Parse(ConfigurationManager.AppSettings["SqlVersion"]);
	}
}

namespace AlleNex.Model {
	// Each field is a column of the table style; Default is isdefault.
	public class StyleInfo {
		public string Name, Path;
		public bool Default;
		public string PicMember, CssMember, PicDayHot, CssDayHot, PicWeekHot, CssWeekHot, PicHot, CssHot,
			PicSiteInfo, CssSiteInfo, PicSiteMap, CssSiteMap, PicPoll, CssPoll, PicLink, CssLink,
			PicHeadline, CssHeadline, PicImgNews, CssImgNews, PicSortNav, CssSortNav, PicHotNews, CssHotNews,
			PicTopic, CssTopic, PicLeftNav, CssLeftNav, PicSearch, CssSearch, PicModify, CssModify,
			PicActive, CssActive, PicReg, CssReg, PicFindPass, CssFindPass, PicLogin, CssLogin,
			PicProfile, CssProfile, PicMemberNews, CssMemberNews, PicMail, CssMail, PicRelate, CssRelate,
			PicRemarks, CssRemarks, PicRemark, CssRemark, PicReadNews, CssReadNews;
	}
}
