/*
 * Supplies the finished-product base caption, resolved through AppLanguage. It is registered under
 * the service name "ProductPtype" as a transient dependency, and it inherits the column-caption
 * building from BaseInfoConfig.
 */
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    /// <summary>
    /// 校验产成品(可参考人员 或 编辑 的实现)
    /// </summary>
    [IocServiceNamed(ServiceName = "ProductPtype")]
    public class PPtypeBaseInfoConfig : BaseInfoConfig, ITransientDependency
    {
        /// <summary>
        /// 获取基础信息名称字符串
        /// </summary>
        /// <returns></returns>
        public override string GetBaseCaption()
        {
            return AppLanguage.GetText("PTYPE_PRODUCTNAME", "产成品");
        }
    }
}
