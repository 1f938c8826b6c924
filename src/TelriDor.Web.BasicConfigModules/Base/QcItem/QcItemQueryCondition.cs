/*
 * Query-settings page whose Initialize exposes only ProdcutClassify, true when the system setting
 * is "1" or "999". Unlike the list pages, it ignores the user's QC kind allowances.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// 品检项目查询设置
    /// </summary>
    public class QcItemQueryCondition :  Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
        }
    }
}
