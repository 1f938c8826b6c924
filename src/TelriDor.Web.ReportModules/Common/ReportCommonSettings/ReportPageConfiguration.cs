/*
 * Copies user configuration, permission flags and default dates into a report page's script
 * context, under ReportSettings_ and Report keys that templates read. The class keeps no fields of
 * its own. Every value is read from the static settings at the moment ContextBindDefaultSettings
 * is called, so two calls can differ if the settings change in between.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Common.ReportCommonSettings
{
    /// <summary>
    /// 报表页面默认设置
    /// </summary>
    public class ReportPageConfiguration : IReportPageConfiguration, ITransientDependency
    {
        public void ContextBindDefaultSettings(ScriptContext context)
        {
            context["ReportSettings_CustomAssistQty"] = UserConfigSetting.DoubleUnit;
            context["ReportSettings_ShowCargo"] = UserConfigSetting.mngcargospace;
            context["ReportSettings_IfStype"] = UserConfigSetting.IfSType;
            context["ReportSettings_DefaultSID"] = UserInfoSetting.SID;
            context["ReportSettings_IsFreeItem"] = UserConfigSetting.IsFreeItem;
            // Price permissions become a mask: an empty string when the user may see the price,
            // and **** otherwise, so a template can print the mask in place of the figure.
            context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            // The default range runs from the first day of the current month to today; a call on
            // the 17th, for example, covers the 1st through the 17th.
            context["ReportSettings_StartDate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
            context["ReportSettings_EndDate"] = DateTime.Today.FormatCN();
            context["ReportSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            context["ReportSettings_IsNOTForeignCurrency"] = !UserConfigSetting.IsForeignCurrency;
            context["ReportSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // The counterparty caption switches to the settlement-unit label when third-party
            // payment is on.
            context["ReportSettings_UsedThirdPartyPay_Name"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";
            context["ReportSettings_IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            context["ReportSettings_IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            context["ReportSettings_IifUseGoodsNumber"] = UserConfigSetting.IifUseGoodsNumber;
            context["ReportSettings_mngcargospace"] = UserConfigSetting.mngcargospace;
            context["ReportSettings_DoubleUnit"] = UserConfigSetting.DoubleUnit;

            // Gridtype 4 enables both discount and tax columns, 2 enables only discount and 1 only
            // tax; any other value enables neither.
            var discountGrid = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            var taxGrid = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;

            context["ReportDiscountColumn"] = discountGrid;
            context["ReportTaxColumn"] = taxGrid;
            // Each column flag splits into a foreign-currency variant and a single-currency
            // variant, so exactly one of each pair is true whenever its grid flag is true.
            context["ReportDiscountAndForC"] = discountGrid && UserConfigSetting.IsForeignCurrency;
            context["ReportDiscountOneColumn"] = discountGrid && !UserConfigSetting.IsForeignCurrency;
            context["ReportTaxAndForC"] = taxGrid && UserConfigSetting.IsForeignCurrency;
            context["ReportTaxOneColumn"] = taxGrid && !UserConfigSetting.IsForeignCurrency;
            context["ReportSettings_UserPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }
    }
}
