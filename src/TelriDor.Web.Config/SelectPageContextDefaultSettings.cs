/*
 * Fills a selector page's script context with masking texts for restricted code and name fields.
 * DataBind checks that the controller and its context exist, then BindReplaceText writes one entry
 * per field: an empty string when the matching LimitSetting view flag is set, "****" when it is
 * not. The constructor keeps the cache define manager and session and loads the user config once,
 * but only when both are supplied. Initialize does nothing.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Pages;
using System.Collections.Concurrent;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 单据类选择器页面上下文对象默认配置实现
    /// </summary>
    public class SelectPageContextDefaultSettings : ISelectPageContextDefaultSettings, ITransientDependency
    {
        /// <summary>
        /// 缓存定义管理器
        /// </summary>
        private ICacheDefineManager defineManager;
        /// <summary>
        /// Kept alongside defineManager; both are assigned only when neither constructor argument
        /// is null.
        /// </summary>
        private ITelriDorSession session;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="defineManager"></param>
        /// <param name="session"></param>
        public SelectPageContextDefaultSettings(ICacheDefineManager defineManager, ITelriDorSession session)
        {
            // If either dependency is missing, all three fields stay null and the user config is
            // not loaded.
            if (session == null || defineManager == null)
            {
                return;
            }
            this.defineManager = defineManager;
            this.session = session;
            // The user config is fetched once, when the instance is built, and is not refreshed
            // later.
            userConfig = this.defineManager.UserConfig(session);
        }
        private UserconfigNameEntity userConfig;



        /// <summary>
        /// No setup happens here; everything is prepared in the constructor.
        /// </summary>
        public void Initialize()
        {

        }



        /// <summary>
        /// 绑定取脱敏
        /// </summary>
        /// <param name="context"></param>
        public void BindReplaceText(ScriptContext context)
        {
            // The business-unit name needs both the LIMIT_BTYPE and LIMITCOLUMN_BTYPE flags, the
            // same rule ColumnsInfo applies to data type 6. This key carries a "SelectSettings_"
            // prefix, unlike the other keys.
            context["SelectSettings_BtypeReplaceText"] = LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV ? "" : "****";

            // Each remaining key pairs one LimitSetting flag with one field: an empty string when
            // viewing is allowed, "****" when it is not. The keys follow the pattern field, then
            // Code or Name, then "ReplaceText".
            context["PtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPE_CODE_VIEV ? "" : "****";
            context["PtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****";
            context["PtypeBrandCodeReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPEBRAND_CODE_VIEV ? "" : "****";
            context["PtypeBrandNameReplaceText"] = LimitSetting.LIMITCOLUMN_PTYPEBRAND_NAME_VIEV ? "" : "****";
            context["KtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_KTYPE_CODE_VIEV ? "" : "****";
            context["KtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****";
            context["BtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_BTYPE_CODE_VIEV ? "" : "****";
            context["EtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? "" : "****";
            context["EtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
            context["DtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_CODE_VIEV ? "" : "****";
            context["DtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****";
            context["WtypeCodeReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_CODE_VIEV ? "" : "****";
            context["WtypeNameReplaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****";
            context["CargoCodeReplaceText"] = LimitSetting.LIMITCOLUMN_CARGO_CODE_VIEV ? "" : "****";
            context["CargoNameReplaceText"] = LimitSetting.LIMITCOLUMN_CARGO_NAME_VIEV ? "" : "****";
            context["AreaCodeReplaceText"] = LimitSetting.LIMITCOLUMN_AREA_CODE_VIEV ? "" : "****";
            context["AreaNameReplaceText"] = LimitSetting.LIMITCOLUMN_AREA_NAME_VIEV ? "" : "****";
            context["CurrencyCodeReplaceText"] = LimitSetting.LIMITCOLUMN_CURRENCY_CODE_VIEV ? "" : "****";
            context["CurrencyNameReplaceText"] = LimitSetting.LIMITCOLUMN_CURRENCY_NAME_VIEV ? "" : "****";

            // Production fields (procedure, work group and equipment) follow the same flag-to-mask
            // rule as the fields above.
            context["ProcedureCodeReplaceText"] = LimitSetting.LIMITCOLUMN_PROCEDURE_CODE_VIEV ? "" : "****";
            context["ProcedureNameReplaceText"] = LimitSetting.LIMITCOLUMN_PROCEDURE_NAME_VIEV ? "" : "****";
            context["WorkGroupCodeReplaceText"] = LimitSetting.LIMITCOLUMN_WORKGROUP_CODE_VIEV ? "" : "****";
            context["WorkGroupNameReplaceText"] = LimitSetting.LIMITCOLUMN_WORKGROUP_NAME_VIEV ? "" : "****";
            context["EquipmenCodeReplaceText"] = LimitSetting.LIMITCOLUMN_EQUIPMEN_CODE_VIEV ? "" : "****";
            context["EquipmenNameReplaceText"] = LimitSetting.LIMITCOLUMN_EQUIPMEN_NAME_VIEV ? "" : "****";
        }


        /// <summary>
        /// Writes nothing when the controller or its Context is null; otherwise the masking texts
        /// go into that context, overwriting any earlier values under the same keys.
        /// </summary>
        public void DataBind(Controller controller)
        {
            if (controller == null)
                return;
            var context = controller.Context;
            if (context == null)
                return;
            this.BindReplaceText(context);
        }

    }
}
