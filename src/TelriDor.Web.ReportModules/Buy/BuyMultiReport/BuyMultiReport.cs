/*
 * Sets up the purchase two-dimensional report page. The constructor picks the visible grid
 * columns. Initialize runs the base setup first, then fills the page Context with permission
 * flags, display options, default filters and the data provider the grid reads. The provider is
 * built from pageParams as they stand at that point.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiReport
{
    public class BuyMultiReport : ReportBaseController<BuyMultiReportPageParams>
    {
        public IPublicAppService PublicAppService;

        public override void Initialize()
        {
            base.Initialize();

            // Each toolbar button is bound to its own LimitSetting permission, so search, print
            // and export can be granted separately.
            Context["SearchButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_QUREY;
            Context["PrintButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_EXPORT;

            // Gridtype 4 turns on both the discount and the tax columns. Gridtype 2 shows only
            // discounts and 1 only tax; any other value shows neither.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4 ? true : false;//显示优惠
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? true : false;//显示税额

            // The default range runs from MothFirstDay to NowDate, the same pair that
            // FillDataSource puts into the filter defaults.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;

            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            //使用服务商品
            Context["useserviceproduct"] = UserConfigSetting.UseServiceProduct;




            Context["saleStatSource"] = new BuyMultiReportDataProvider(pageParams);

            Context["PrintName"] = GetPrintTitle();

            Context["showStype"] = UserConfigSetting.IfSType;//是否显示SKU
            Context["ismulunit"] = UserConfigSetting.DoubleUnit;
            Context["isptype"] = pageParams.InputType == "P";

            Context["showcustomassist"] = UserConfigSetting.DoubleUnit;//启选项双单位时，隐藏来往单位辅助项
            Context["obj"] = FillDataSource();

            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit ? true : false;


            Context["dimensiontext"] = GetDimensionText();

            Context["useserviceproduct"] = UserConfigSetting.UseServiceProduct ? true : false;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["PtypeUserCode"] = AppLanguage.GetText("PTYPE_USERCODE", "商品编号");
            Context["PtypeFullName"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称");
            Context["ItemUserCode"] = AppLanguage.GetText("PTYPE_ITEMNAMEUSERCODE", "自由项编号");
            Context["ItemFullName"] = AppLanguage.GetText("PTYPE_ITEMNAMEFULLNAME", "自由项名称");
        }

        /// <summary>
        /// Builds code=label pairs joined by commas. Code 2 is added only when free items are
        /// enabled, and the other codes keep their numbers, so with free items off the list reads
        /// 1,3,4,5,6,7. The last entry carries no trailing comma.
        /// </summary>
        private string GetDimensionText()
        {
            string dimension = string.Empty;
            dimension += "1=商品,";
            if (UserConfigSetting.IsFreeItem)
            {
                dimension += "2=商品+自由项,";
            }
            dimension += "3=往来单位,";
            dimension += "4=职员,";
            dimension += "5=仓库,";
            dimension += "6=地区,";
            dimension += "7=部门";

            return dimension;
        }


        private string GetPrintTitle()
        {
            return "采购二维表";
        }



        public BuyMultiReport()
        {
            // The visible-column settings are read under the "saleOrder" key for the logged-in
            // user's EID and kept in DtColumns.
            PublicAppService = Resolve<IPublicAppService>();
            // 报表设置
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_REMITTANCE_STATISTICS_QUREY",
                PageTitle = "采购二维表"
            };
        }

        /// <summary>
        /// Default filter values for the page. The three bill type codes in billtype line up by
        /// position with the three names in billname.
        /// </summary>
        private IHashObject FillDataSource()
        {
            var hash = new HashObject();
            hash["billtype"] = "34,6,161";
            hash["billname"] = "采购入库单,采购退货单,采购换货单";
            hash["ptypeproperty"] = "0";
            hash["startdate"] = UserConfigSetting.MothFirstDay;
            hash["enddate"] = UserConfigSetting.NowDate;
            return hash;
        }
    }
}
