/*
 * Builds the start-up state for a tree report page. Initialize first runs the base setup. It then
 * fills the page Context with default date ranges, a currency list read from dbo.Ac_Currency,
 * configuration switches, the LIMIT_BTYPEBANKMONEY_* permission flags and a bill-type code list.
 * The code list is also written into pageParams before ArApDwHkListTreeDataProvider is constructed
 * from pageParams. GetBillNames and GetBillTypes apply the same version and setting checks. The
 * first produces newline-separated display text and the second a comma-separated code string.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Tree
{
    public class ArApDwHkListTree : ReportBaseController<ArApDwHkListTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.CruDate;
            // The second date pair starts at a fixed early date rather than at the first day of
            // the month, and ends on the current date like enddate.
            Context["cstartdate"] = "1980-01-01";
            Context["cenddate"] = UserConfigSetting.CruDate;
            Context["accurrency"] = GetAC_CURRENCY();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["billnames"] = GetBillNames();
            // GetBillTypes runs once, and its result goes both to the view and to
            // pageParams.BillTypes. The assignment to pageParams happens before the provider below
            // is constructed with pageParams.
            string billtypes = GetBillTypes();
            Context["billtypes"] = billtypes;
            pageParams.BillTypes = billtypes;
            Context["DwHkListDataSource"] = new ArApDwHkListTreeDataProvider(pageParams);
            Context["showV3"] = VersionInfo.IsS6Version() || VersionInfo.IsS9Version() ? true : false;
            Context["showCombin"] = UserConfigSetting.CombinAtionProduct;
            Context["showFY"] = UserConfigSetting.expensetoar==1;
            Context["billtypes"] = pageParams.BillTypes;
            Context["search"] = LimitSetting.LIMIT_BTYPEBANKMONEY_SEARCH;
            Context["isprint"] = LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            Context["isexport"] = LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;
            // This is a fixed list that ignores version and settings, and it is not the same set
            // that GetBillTypes builds. For example, it holds 128, 424 and 426 but not 116.
            Context["allbilltypes"] = "4,305,11,45,148,160,93,85,115,128,141,159,149,168,167,172,189,215,181,213,312,450,405,12,46,424,426,36";
        }
       
        /// <summary>
        /// Reads cid, fullname (renamed cfullname) and rate for every currency row. It then
        /// prepends an all-currencies choice with cid 0. The context is disposed when the method
        /// returns, after the list has been built.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList linq = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency", null, null, null, System.Data.CommandType.Text);

                // The inserted entry is placed at index 0 so that it is first in the list. It has
                // only cid and cfullname and carries no rate key.
                linq.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });

                return linq;
            }
        }
        /// <summary>
        /// Returns a header line followed by one bill name per line, each ending in a newline. The
        /// base list depends on VersionInfo.IsS1OrS3Version(), and further names are appended for
        /// the Assets, IsInvoice and CombinAtionProduct settings, in that order.
        /// </summary>
        string GetBillNames() //单据名
        {
            string names = "单据类型列表\n";
            names += "收款单\n零售单\n销售出库单\n销售退货单\n零售退货单\n委托代销结算单\n应收款增加\n应收款减少\n销售换货单\n预收款单\n其他收入单\n固定资产(项目)变卖\n业务凭证\n返利执行单\n价保执行单\n整机更换单\n上门维修单\n维修取件单\n会员储值充值单\n会员批量储值充值单\n往来核销单\n";
            if (VersionInfo.IsS1OrS3Version())
            {
                // The string is reassigned, not appended, so the longer default list is discarded
                // and the header is written again.
                names = "单据类型列表\n";
                names += "收款单\n零售单\n销售出库单\n销售退货单\n零售退货单\n应收款增加\n应收款减少\n销售换货单\n预收款单\n其他收入单\n业务凭证\n会员储值充值单\n会员批量储值充值单\n往来核销单\n";
            }
            if (UserConfigSetting.Assets == 1)
            {
                names += "固定资产减少单\n";
            }
            if (UserConfigSetting.IsInvoice)
            {
                names += "销售发货开票\n";
            }
            if (UserConfigSetting.CombinAtionProduct)
            {
                names += "组合品销售出库单\n组合品销售退货单\n";
            }
            return names;
        }
        /// <summary>
        /// Returns comma-separated codes. The base list depends on the version check, and each
        /// setting appends a fragment that starts with a comma. For example, the default list with
        /// Assets == 1 and IsInvoice on ends in "…,215,450,213,405".
        /// </summary>
        string GetBillTypes() //单据类型
        {
            string sbilltypes = "4,11,305,45,141,115,116,148,149,93,85,159,160,167,168,172,189,181,312,215,450";
            if (VersionInfo.IsS1OrS3Version())
            {
                sbilltypes = "4,11,305,45,115,116,93,159,160,189,181,312,215,450";
            }
            if (UserConfigSetting.Assets == 1)
            {
                sbilltypes += ",213";
            }
            if (UserConfigSetting.IsInvoice)
            {
                sbilltypes += ",405";
            }
            if (UserConfigSetting.CombinAtionProduct)
            {
                sbilltypes += ",12,46";
            }
            if (UserConfigSetting.expensetoar == 1)
            {
                sbilltypes += ",36";
            }
            return sbilltypes;
        }
        /// <summary>
        /// Supplies the page ID and title shown for this report.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BANKMONEY_BTYPE",
                PageTitle = "结算单位回款分析树形表"
            };
        }
    }
}
