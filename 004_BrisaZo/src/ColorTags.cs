/*
 * Builds an HTML tag-cloud fragment from the keyword rows with the highest counts, returning a
 * value already in the application cache under the same size-specific key if there is one. Each
 * row's count is scaled against the largest count to pick a weight class from 1 to 5.
 */
using System;
using System.Data;
using System.Web;
using System.Text;

using VELVOZO.DAL;
      
namespace  BrisaZo
{
    public class ColorTags
    {
        public static  String HotTags(int num)
        {

            if (num <= 0) { num = 10; }//返回前多少个最大权重的tags

            // The inner query takes the highest-count rows, and the outer query re-sorts them
            // alphabetically for display.
            string strSql = "select * from (select top " + num + " id,name,num from velvozo_relateKey order by num desc) as temp order by name";
            string cacheKey = "ColorTags|" + num + "|num";

            var cache = HttpContext.Current.Cache;

            if (cache[cacheKey] != null)
            {
                return (String)cache[cacheKey];
            }

            var dt = new DataTable();
            DBPicker.GetDBHelper().AdapterFill(dt, CommandType.Text, strSql);
            if (!dt.Columns.Contains("name")) { throw new Exception("Expected column 'name' is missing"); }
            if (!dt.Columns.Contains("num")) { throw new Exception("Expected column 'num' is missing"); }

            var sb = new StringBuilder();
            double maxNum = 0, minNum = 0;
            // On an empty table the aggregates do not parse, so both stay 0, but the loop then has
            // no rows.
            double.TryParse(dt.Compute("min(num)", null).ToString(), out minNum);
            double.TryParse(dt.Compute("max(num)", null).ToString(), out maxNum);

            foreach (DataRow dr in dt.Rows)
            {
                // If the maximum is 200, a count of 150 gives 75 percent, which is weight 2; a
                // count of 4 gives 2 percent, which is level 0 and is left out.
                double percent = double.Parse(dr["num"].ToString()) / maxNum * 100;
                int offset = 0;//1-5,6个级别
                if (percent >= 99) { offset = 1; }
                else if (percent >= 70) { offset = 2; }
                else if (percent >= 40) { offset = 3; }
                else if (percent >= 20) { offset = 4; }
                else if (percent >= 3) { offset = 5; }
                else { offset = 0; }

                if (offset > 0)
                {
                    // The name is HTML-encoded, but the Id is placed in the query string as it
                    // stands.
                    sb.Append("<a class='weight" + offset + "' href=\"search.aspx?where=nkey&amp;keyword=" + dr["Id"] + "\">" + HttpUtility.HtmlEncode(Convert.ToString(dr["name"])) + "</a>");
                }
            }

            return sb.ToString();
        }
    }
}
