/*
 * Supplies caption overrides for business-unit records: SetCaption builds a new map from field
 * name to display caption on every call. CaptionList returns that map, and
 * GetBaseInfoExpand.GetCaption reads it through reflection.
 */
namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    using System.Collections.Generic;

    /// <summary>
    /// 往来单位档案显示配置文件
    /// </summary>
    public class BtypeBaseInfoConfig: IBaseInfoConfig
    {
        /// <summary>
        /// 字段配置清单
        /// </summary>
        public Dictionary<string,string> CaptionList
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
            caption.Add("Name", "往来单位简名");
            caption.Add("PyCode", "往来单位拼音码");
            caption.Add("Comment", "往来单位备注");
            return caption;
        }
    }
}
