/*
 * Sets up the transfer-distribution detail report page. Initialize places four entries in Context
 * for the page to read by key: a data provider built from pageParams, the list of bill types, and
 * the print and export permission flags. GetLoadUrl is an Ajax web method that maps a bill type to
 * the page that opens that bill. GetBillTypeList builds one SQL statement step by step, adding
 * exclusions that depend on the product version and user settings, and then runs it once.
 */
#region

using System.Data;

using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.CommonModules.Selectors;


using TelriDor;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;


#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryDetail
{
    /*
     *   调拨分布表 明细表   页面控制类
     * */
    public class AllotDistQueryDetail : ReportBaseController<AllotDistQueryDetailPageParam>
    {
        /// <summary>
        /// Calls base.Initialize before publishing the Context entries, so the provider is built
        /// from pageParams after the base setup has run.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["AllotDistQueryDetailDataSource"] = new AllotDistQueryDetailDataProvider(pageParams);
            Context["billtypes"] = GetBillTypeList();
            Context["allowPrint"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOT_DISTRIBUTION_EXPORT;
        }

        /// <summary>
        /// Only the title is set; any other ReportPageInfo values are left at their defaults.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
                {
                    PageTitle = "调拨分布明细表",
                };
        }

        /// <summary>
        /// 点击明细行跳转到单据页面
        /// </summary>
        /// <param name="billtype">单据类型编号</param>
        /// <returns>单据类型</returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates entirely to the shared selector service, so every report resolves a bill
            // type to the same load URL.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 取单据
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetBillTypeList()
        {
            //系固产通用
            string sql = UserConfigSetting.Assets == 1 ? "select * from sys_billname " : "select Billtype, case billtype when 84 then '固定资产购买单'  when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,Billtype,BillName,SortId,detailTable from sys_BillName";
            //结转单/商品入库单(按请购单入库) S9,S6
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version())
            {
                // The " and" clauses below depend on a WHERE clause; when neither version check
                // adds one, a neutral one is added.
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }
            //S1,S3  结转单/商品入库单(按请购单入库) 、S1--条码（汇总单）、条码（入库单）
            if (VersionInfo.IsS1OrS3Version())
            {
                // S1 and S3 exclude the same thirteen bill types as S9 and S6, plus seventeen
                // more.
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            if (!sql.Contains(" where "))
            {
                sql += " where 1=1";
            }
            //虚拟关系 现为会员充值费
            if (!UserConfigSetting.IfSType)
            {
                // This and the clauses below each start with " and", so they rely on the WHERE
                // clause ensured above.
                sql += " and billtype not in (187,188)";
            }
            //代销标准，委托加工流程
            if (UserConfigSetting.Costing != 0)
            {
                sql += " and billtype not in (205)";
            }
            //如果没有带配码的产品功能的单据，去掉部件加工单（采） 203
            if (!ApplicationSetting.CheckCanSerial())      //非编码管理
            {
                sql += " and billtype not in (203)";
            }
            //  发票 
            if (!UserConfigSetting.IsInvoice)
            {
                // Bill types 400 to 405 are removed only when invoicing is turned off.
                sql += " and billtype not in (400,401,402,403,404,405)";
            }
            // Bill types 421 and 422 are excluded in every case, whatever the settings.
            sql += " and billtype not in(421,422) ";    // 先进先出出库 先进先出出库余额调整
            // The DB context factory is resolved from the IoC container on each call, and the
            // context is disposed as soon as Select returns.
            using (var context = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(sql);
            }
        }
    }
}
