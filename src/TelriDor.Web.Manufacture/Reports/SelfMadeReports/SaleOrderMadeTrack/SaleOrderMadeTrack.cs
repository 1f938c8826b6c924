/*
 * Sets up the sales-order production tracking report page. Initialize fills Context with default
 * dates, permission flags, grid column switches, currency options and price masks. It then places
 * a main data provider, built from the page parameters, beside five detail providers for sales,
 * production, subcontracting, purchase and purchase-request data. The currency list is read from
 * the database only when foreign currency is enabled. The page also exposes a web method that
 * returns a bill's load URL, and it reports its own page ID and title.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Linq;
using System.Data;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SaleOrderMadeTrack
{
    public class SaleOrderMadeTrack : ReportBaseController<SaleOrderMadeTrackPageParams>
    {
        #region 初始化
        /// <summary>
        /// Runs the base setup first, then fills the Context keys the page reads. In the grid
        /// flags, Gridtype 4 turns on both discount and tax columns, 2 turns on only discount
        /// columns and 1 only tax columns.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["PrintButton"] = LimitSetting.LIMIT_SALEORDERBILLSELFMADETRACK_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SALEORDERBILLSELFMADETRACK_EXPORT;

            //表格列控制(根据折扣使用情况确定显隐)
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            //表格列控制(根据税金使用情况确定显隐)
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            //进销存标准版False 进销存为专业版版True
            Context["IsS1Version"] = VersionInfo.NotIsS1();
            // When foreign currency is off, CurrencyList is set to null and the currency column is
            // hidden, so the currency table is never queried.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }

            //报表设置
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";  //成本价 新表格
            // Holds an empty string when the user may view sale prices, otherwise the mask "****".
            // The cost price entry above follows the same rule with its own permission.
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";  //销售价 新表格

            //验货改数量时影响完成状态 
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;

            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;//允许第三方付款

            //使用配置
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;//使用条码
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;//使用生产日期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;//使用有效期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;//使用货位


            // The main grid uses the page's own parameters. Each detail provider below gets its
            // own parameter object, starting with BillNumberID 0.
            Context["DataSource"] = new SaleOrderMadeTrackDataProvider(pageParams);
            Context["SaleDataSource"] = new SaleOrderMadeTrackSaleDataProvider(new SaleOrderMadeTrackOtherPageParams() { BillNumberID = 0 });
            Context["MadeDataSource"] = new SaleOrderMadeTrackMadeDataProvider(new SaleOrderMadeTrackOtherPageParams() { BillNumberID = 0 });
            Context["SubcontractDataSource"] = new SaleOrderMadeTrackSubcontractDataProvider(new SaleOrderMadeTrackOtherPageParams() { BillNumberID = 0 });
            Context["BuyDataSource"] = new SaleOrderMadeTrackBuyDataProvider(new SaleOrderMadeTrackOtherPageParams() { BillNumberID = 0 });
            Context["BuyreQuestDataSource"] = new SaleOrderMadeTrackBuyRequestDataProvider(new SaleOrderMadeTrackOtherPageParams() { BillNumberID = 0 });
        }
        /// <summary>
        /// Returns the currencies not marked deleted, highest sysrow first, with an extra first
        /// entry whose cid is 0, labelled for all currencies.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList CurrencyList = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");

                // The entry is inserted at index 0 after the query, so it always leads the list
                // whatever the sysrow order.
                CurrencyList.Insert(0, new HashObject
                    { { "cid", 0 },
                    { "cfullname", "所有币种" } });
                return CurrencyList;
            }
        }
        #endregion

        #region 通用单据加载信息

        /// <summary>
        /// Called from page script; passes the bill type unchanged to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {

            return SelectorUtilsService.GetLoadUrl(billtype);

        }
        #endregion
        /// <summary>
        /// Supplies the page ID and title for this report.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SALEORDERBILLSELFMADETRACK_SEARCH",
                PageTitle = "销售订单生产情况跟踪"
            };
        }
    }
}
