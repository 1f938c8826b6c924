/*
 * Sets up the tree-form purchase statistics page for goods (InputType "G") or for suppliers (any
 * other value). Initialize fills the view Context with captions, visibility flags, permissions,
 * default dates and a StatTypeBuyListBaseDataProvider built from the page parameters, which runs
 * the paged query and supplies the totals. InitConfigId, IdentityID and GetPageInfo each derive
 * their config id, page identity or title from the same InputType check. The constructor loads the
 * grid column visibility.
 */
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Buy.BuyCount.Tree
{
    /// <summary>
    /// 产品分组统计
    /// </summary>
    public class StatTypeBuyListBase : ReportBaseController<StatTypeBuyListBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["buyStatSource"] = new StatTypeBuyListBaseDataProvider(pageParams);
            // title holds only the subject word for goods or suppliers, not a full page title.
            Context["title"] = pageParams.InputType == "G" ? "商品" : "供货商";
            Context["strReportColumnCode"] = pageParams.InputType == "G" ? AppLanguage.GetText("PTYPE_USERCODE", "商品编号") : "往来单位编号";
            Context["strReportColumnName"] = pageParams.InputType == "G" ? AppLanguage.GetText("PTYPE_FULLNAME", "商品名称") : "往来单位名称";
            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit && pageParams.InputType == "G";
            Context["sum_qtyVisible"] = true;
            Context["priceVisible"] = true;
            Context["sum_totalVisible"] = true;
            Context["sum_taxtotalVisible"] = true;
            Context["taxgeVisible"] = true;
            Context["zeropriceqtyVisible"] = true;
            Context["nqtyVisible"] = true;
            Context["saleTotalVisible"] = true;
            Context["discountgeVisible"] = true;
            Context["IsVisibleTotalDetail"] = LimitSetting.LIMIT_BUYCOLLECTDETAIL_BUY_SEARCH;
            // Cost-related figures show as "****" unless the user holds the check-cost-price
            // permission.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["unitVisible"] = pageParams.InputType == "G";
            Context["isadvantagetotal"] = false;
            Context["ispricetotal"] = false;
            // isptypeservice is true only when Ptypeproperty is 0.
            Context["isptypeservice"] = pageParams.Ptypeproperty == 0 ? true : false;
            // The default dates come from user settings (the first day of the month and the
            // current date), not from the page parameters.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["unitRelation"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePUnitRate;
            // unitRelationG is unitRelation restricted to the goods view.
            Context["unitRelationG"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePUnitRate && pageParams.InputType == "G";
            Context["useddoubleunit"] = pageParams.InputType == "G" && UserConfigSetting.DoubleUnit;
            // Any InputType other than "G" takes the supplier print and export permissions.
            if (pageParams.InputType == "G")
            {
                Context["isPrint"] = LimitSetting.LIMIT_GOODS_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_GOODS_BUY_STAT_EXPORT;

            }
            else
            {
                Context["isPrint"] = LimitSetting.LIMIT_SUPPLY_BUY_STAT_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_SUPPLY_BUY_STAT_EXPORT;

            }

        }

        public IPublicAppService PublicAppService { get; }

        public StatTypeBuyListBase()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Grid column visibility is fetched at construction, using the "saleOrder" key and the
            // current session EID.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // "G" or "J" replaces the base id and any other value keeps it; "_0" is always
            // appended, so "J" gives "LIMIT_SUPPLY_BUY_STAT_0".
            var configId = base.InitConfigId(entity);
            if (pageParams.InputType == "G")
            {
                configId = "LIMIT_GOODS_BUY_STAT";
            }
            if (pageParams.InputType == "J")
            {
                configId = "LIMIT_SUPPLY_BUY_STAT";
            }
            return $"{configId}_0";
        }
        public override string IdentityID()
        {
            // Only "G" returns the goods identity; every other InputType gets the supplier string
            // exactly as written.
            if (pageParams.InputType == "G")
            {
                 return "LIMIT_GOODS_BUY_STAT";
            }
            return " LIMIT_SUPPLY_BUY_STAT";
        }
        public override ReportPageInfo GetPageInfo()
        {
            // PageID and title follow the same "G"-or-else split as IdentityID, and both PageID
            // strings match what IdentityID returns.
            if (pageParams.InputType == "G")
            {
                return new ReportPageInfo { PageID = "LIMIT_GOODS_BUY_STAT", PageTitle = "商品采购统计树形表" };
            }
            return new ReportPageInfo { PageID = " LIMIT_SUPPLY_BUY_STAT", PageTitle = "供货商采购统计树形表" };
        }
    }
}
