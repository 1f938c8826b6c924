/*
 * Supplies caption overrides for subcontracting-unit records: SetCaption builds a new
 * field-to-caption map on every call. CaptionList returns that map, and
 * GetBaseInfoExpand.GetCaption reads it through reflection when this class name is passed as the
 * caption class.
 */
namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    using System.Collections.Generic;

    /// <summary>
    /// 委外加工单位档案显示配置文件
    /// </summary>
    public class SubcontractBtypeBaseInfoConfig: IBaseInfoConfig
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
            caption.Add("Name", "委外加工单位简名");
            caption.Add("PyCode", "委外加工单位音码");
            caption.Add("Comment", "委外加工单位备注");
            return caption;
        }
    }
}
