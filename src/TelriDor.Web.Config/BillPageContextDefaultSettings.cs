/*
 * Publishes bill-page settings into a controller's script context so that the page's client script
 * can read them. DataBind checks that the controller and its context exist, then runs five private
 * binders, and each binder writes its own named keys. The constructor reads the user configuration
 * once, and only the grid binder uses it. The other binders read static settings classes, and
 * Initialize does nothing.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Config
{
    public class BillPageContextDefaultSettings : IBillPageContextDefaultSettings, IPageContextDefaultSettings, ITransientDependency
    {
        private ICacheDefineManager defineManager;
        private ITelriDorSession session;
        /// <summary>
        /// This is taken once in the constructor and is read only by BindGridConfig.
        /// </summary>
        private UserconfigNameEntity userConfig;

        public BillPageContextDefaultSettings(ICacheDefineManager defineManager, ITelriDorSession session)
        {
            // If either dependency is null, all three fields stay null, and BindGridConfig would
            // then fail when it reads userConfig.
            if (session != null && defineManager != null)
            {
                this.defineManager = defineManager;
                this.session = session;
                this.userConfig = this.defineManager.UserConfig(session);
            }
        }

        public void Initialize()
        {

        }

        private void BindDigitConfig(ScriptContext context)
        {
            if (context == null)
                return;

            // Rounding digits for each numeric kind are published to the page script under fixed
            // names that the client reads.
            context["Dqty"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty);
            context["Dprice"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Price);
            context["Dtotal"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Total);
            context["Ddiscount"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Discount);
            context["Dtax"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Tax);
            context["DExchangeRate"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.ExchangeRate);
            context["DPercentage"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Percentage);
            context["DTranslateRate"] = DigitConfigSetting.GetRountDigit(TelriDor.DigitType.TranslateRate);
        }

        private void BindGridConfig(ScriptContext context)
        {
            // This is the only setting that comes from the per-user configuration captured at
            // construction rather than from a static settings class.
            context["BillSettings_MaxRowCount"] = userConfig.BillMaxCount;
        }

        private void BindStypeData(ScriptContext context)
        {
            context["BillSettings_SID"] = UserInfoSetting.SID;
            context["BillSettings_STypeID"] = UserInfoSetting.StypeID;
            // This flag is true only when VersionInfo reports the S9 edition.
            context["BillSettings_IfSType"] = VersionInfo.IsS9Version();
        }

        private void BindSystemConfig(ScriptContext context)
        {
            // The client key carries the serial-number feature switch.
            context["SysSettings_UseSerial"] = UserConfigSetting.SerialNumberFunction;
        }

        private void BindBillConfig(ScriptContext context)
        {
            // The client key ModifyBillCode carries the value of the NoBillCode setting.
            context["BillSettings_ModifyBillCode"] = UserConfigSetting.NoBillCode;
            context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
        }

        public void DataBind(Controller controller)
        {
            if (controller == null)
                return;

            ScriptContext context = controller.Context;

            if (context == null)
                return;

            // Stops quietly when there is no controller or no context; no settings are written in
            // that case.
            BindGridConfig(context);
            // These binders use none of the injected fields and write keys that don't overlap, so
            // their order doesn't change the result.
            BindDigitConfig(context);
            BindStypeData(context);
            BindSystemConfig(context);
            BindBillConfig(context);
        }
    }
}
