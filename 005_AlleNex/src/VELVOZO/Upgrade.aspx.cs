/*
 * Runs a one-time upgrade page. On load it hides the result panels and disables the submit button
 * unless the configured version is "5.4". Submitting pauses the site, extends the script timeout,
 * and runs data conversion and then configuration conversion. Finally it swaps the readme panel
 * for the completion message.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using VELVOZO.Pages;

namespace VELVOZO
{
    public class Upgrade : BasePage
    {
        #region 声明 变量
        /// <summary>
        /// 内容块区
        /// </summary>
        public System.Web.UI.WebControls.PlaceHolder readme; 
        /// <summary>
        /// 升级成功后的提示语句
        /// </summary>
        public System.Web.UI.WebControls.PlaceHolder over;
        /// <summary>
        /// 升级操作过后
        /// </summary>
        public System.Web.UI.WebControls.PlaceHolder upgraded;
        public System.Web.UI.WebControls.Button submit;
        #endregion

        public void Page_Load(object sender, EventArgs e)
        {
            over.Visible = false;
            upgraded.Visible = false;

            if (VELVOZO.Model.ConfigInfo.Ver != "5.4")
            {
                submit.Text = "非5.4版不能升6.0版";
                submit.Enabled = false;
            }
        }

        public override void Page_Unload(object sender, EventArgs e)
        {
            dbHelper.CloseConnection();
        }
        public void Submit_OnClick(object sender, EventArgs e)
        {
            VELVOZO.Model.ConfigInfo.VelvozoPause = true;
            // 100 * 3600 is 360000 seconds, so a long conversion is not cut off by the request
            // timeout.
            Server.ScriptTimeout = 100 * 3600;	

            //数据升级
            DbConvert();

            //配置升级
            ConfigConvert();

            readme.Visible = false;
            over.Visible = true;
        }

        /// <summary>
        /// 数据结构升级
        /// </summary>
        private void DbConvert()
        {
        }

        private void ConfigConvert()
        {
            string sql = "select top 1 id, configs, payConfig from velvozo_config";
            DataSet ds = new DataSet();
            dbHelper.AdapterFill(ds, CommandType.Text, sql);
            // Only the first config row is read; an empty table throws here.
            DataRow dr = ds.Tables[0].Rows[0];
            // Each inner list holds a name and a value.
            List<List<object>> configs = (List<List<object>>)VELVOZO.DAL.Serialize.XmlDeserializeObject((byte[])dr["configs"], typeof(List<List<object>>));
            List<object> lst = new List<object>();
            lst.Add("sortTitleFormat");
            lst.Add("");
            // Entries are appended without checking for existing names, so each run adds another
            // pair for both names.
            configs.Add(lst);
            lst = new List<object>();
            lst.Add("contentTitleFormat");
            lst.Add("");
            configs.Add(lst);

            dr["configs"] = VELVOZO.DAL.Serialize.XmlSerializeObject(configs, typeof(List<List<object>>));
            dbHelper.AdapterUpdate(ds, CommandType.Text, sql); 
        }
    }
}
