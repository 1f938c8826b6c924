using Galbenia.Ajax;
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;
using TelriDor.Web.Basic.BaseColumn.BaseColumnConfig;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    /// <summary>
    /// 校验产成品(可参考人员 或 编辑 的实现)
    /// </summary>
    [IocServiceNamed(Name = "ProductPtype")]
    public class PPtypeBaseInfoConfig : BaseInfoConfig, ITransientDependency
    {
        /// <summary>
        /// 获取基础信息名称字符串
        /// </summary>
        /// <returns></returns>
        public override string GetBaseCaption()
        {
            // Localized name under key PTYPE_PRODUCTNAME, falling back to the default text; used
            // as the prefix for every field caption.
            return AppLanguage.GetText("PTYPE_PRODUCTNAME", "产成品");
        }
    }
}
