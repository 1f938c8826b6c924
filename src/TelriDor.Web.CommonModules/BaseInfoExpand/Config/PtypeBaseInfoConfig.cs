/*
 * Builds the caption map for product records: three fixed captions come from AppLanguage with
 * Chinese defaults, then each row of the price-name settings table adds a price field and its
 * configured display name. CaptionList rebuilds the map, including the database query, on every
 * read.
 */
using TelriDor.Web.Core;
using TelriDor;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using System.Collections.Generic;
using Galbenia.Language;
using System.Data;
using System.Web;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    /// <summary>
    /// 商品档案显示配置文件
    /// </summary>
    public class PtypeBaseInfoConfig : IBaseInfoConfig
    {
        /// <summary>
        /// 字段配置清单
        /// </summary>
        public Dictionary<string, string> CaptionList
        {
            get { return SetCaption(); }
        }

        /// <summary>
        /// 设置字段配置
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> SetCaption()
        {
            Dictionary<string, string> caption = new Dictionary<string, string>();
            caption.Add("Name", AppLanguage.GetText("PTYPE_NAME", "商品名称"));
            caption.Add("Pycode", AppLanguage.GetText("PTYPE_PYCODE", "拼音码"));
            caption.Add("Comment", AppLanguage.GetText("PTYPE_COMMENT", "备注"));

            //读取价格参数 替换相关字段的显示名称
            using (var db = IocManager.Instance.Resolve<IDbContextFactory>().Create())
            {
                // The refercostprice row is filtered out in SQL, so that field gets no entry here.
                DataTable dt = db.QueryDataTable(@"SELECT FiledName,SetName,id FROM dbo.Bas_PriceNameSet where FiledName <>'refercostprice'", null);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Column 0 (FiledName) is the key and column 1 (SetName) the caption, so a
                    // configured price field shows its configured name.
                    caption.Add(dt.Rows[i][0].ToString(), dt.Rows[i][1].ToString());
                }
            }

            return caption;
        }

    }
}
