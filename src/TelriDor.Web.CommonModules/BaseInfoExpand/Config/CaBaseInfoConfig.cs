/*
 * Defines four transient base-info configs, each registered in the container under its own name.
 * They differ only in the caption they return, which is looked up by a language key with a Chinese
 * default text passed alongside. A consumer picks a config by resolving its registered name.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    /// <summary>
    /// 客户
    /// </summary>
    [IocServiceNamed("CustomerBtype")]
    public class CustomerBtypeBaseInfoConfig : BaseInfoConfig, IBaseInfoConfig, ITransientDependency
    {
        public override string GetBaseCaption()
        {
            // Key BTYPE_CUSTOMERNAME, default text 客户.
            return Galbenia.Language.AppLanguage.GetText("BTYPE_CUSTOMERNAME", "客户");
        }
    }
    
    /// <summary>
    /// 供货商
    /// </summary>
    [IocServiceNamed("SupplierBtype")]
    public class SupplierBtypeBaseInfoConfig : BaseInfoConfig, IBaseInfoConfig, ITransientDependency
    {
        public override string GetBaseCaption()
        {
            // Key BTYPE_SUPPLIERNAME, default text 供货商.
            return Galbenia.Language.AppLanguage.GetText("BTYPE_SUPPLIERNAME", "供货商");
        }
    }

    /// <summary>
    /// 往来单位
    /// </summary>
    [IocServiceNamed("Btype")]
    public class DealBtypeBaseInfoConfig : BaseInfoConfig, IBaseInfoConfig, ITransientDependency
    {
        public override string GetBaseCaption()
        {
            // Key BTYPE_SIMPLEDEALBNAME, default text 往来单位.
            return Galbenia.Language.AppLanguage.GetText("BTYPE_SIMPLEDEALBNAME", "往来单位");
        }
    }

    /// <summary>
    /// 委外结算单位
    /// </summary>
    [IocServiceNamed("SubSettleBtype")]
    public class SubcontractDealBtypeBaseInfoConfig : BaseInfoConfig, IBaseInfoConfig, ITransientDependency
    {
        public override string GetBaseCaption()
        {
            // Key BTYPE_SIMPLESUBBNAME, default text 委外结算单位.
            return Galbenia.Language.AppLanguage.GetText("BTYPE_SIMPLESUBBNAME", "委外结算单位");
        }
    }
}
