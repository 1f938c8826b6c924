/*
 * Controller for the goods allot detail report. Initialize puts these into Context for the view: a
 * data provider built from the page parameters, the bill-type list, the date range and the
 * print/export permissions. The bill-type list comes from one SQL string built step by step from
 * configuration and version checks. That string runs on a database context that is disposed right
 * after. GetLoadUrl is exposed to the page as a web method and forwards to the selector service.
 */
using System.Linq;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;
using Config = TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryDetail
{
    public class AllotQueryDetail : ReportBaseController<AllotQueryDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //报表数据
            Context["AllotQueryDetailDataSource"] = new AllotQueryDetailDataProvider(this.pageParams);
            // GetBillTypeList queries the database on every page initialization.
            Context["billtypes"] = GetBillTypeList();
            Context["StartDate"] = this.pageParams.StartDate;
            Context["EndDate"] = this.pageParams.EndDate;

            Context["allowPrint"] = LimitSetting.LIMIT_PTYPE_ALLOT_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_PTYPE_ALLOT_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "商品调拨查询明细表"
            };
        }
        /// <summary>
        /// Callable from client script; the result depends only on the bill type passed and comes
        /// entirely from SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 获得单据类型
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetBillTypeList()
        {
            // With Assets == 1 every column is read as stored. Otherwise bill types 84, 85 and 78
            // get fixed-asset names in place of their stored name, and all other types keep
            // billname.
            var sbsql =Config.UserConfigSetting.Assets == 1 ? "select * from sys_billname " : @"select Billtype, case billtype when 84 then '固定资产购买单' " +
                " when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,Billtype,BillName,SortId,detailTable from sys_BillName";


            //每个版本过滤
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version())
            {
                // Only one of the two version branches is expected to apply; if neither does, a
                // neutral WHERE is added for the later " and ..." clauses.
                sbsql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";

            }
            if (VersionInfo.IsS1OrS3Version())
            {
                sbsql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            if (!sbsql.Contains(" where "))
            {
                sbsql += " where 1=1";
            }
            //是否使用易流通过滤
            if (!Config.UserConfigSetting.IfSType)
            {
                sbsql += " and billtype not in (187,188)";
            }
            //每月平均成本不过滤入库调价单，其余都过滤
            if (Config.UserConfigSetting.Costing != 0)
            {
                // Any non-zero Costing value hides bill type 205; only Costing == 0 keeps it in
                // the list.
                sbsql += " and billtype not in (205)";
            }          
            //是否启用物联网过滤物联网配货出库单、返单
            if (!Config.ApplicationSetting.CheckCanSerial())
            {
                sbsql += " and billtype not in (203)";
            }
            //是否启用发票过滤
            if (!Config.UserConfigSetting.IsInvoice)
            {
                sbsql += " and billtype not in (400,401,402,403,404,405)";
            }
            // Types 421 and 422 are excluded regardless of any setting.
            sbsql += " and billtype not in(421,422) ";
            // The context is resolved through the IoC container and disposed when the using block
            // ends, after Select has returned its list.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.Select(sbsql);
            }
        }
    }
}
