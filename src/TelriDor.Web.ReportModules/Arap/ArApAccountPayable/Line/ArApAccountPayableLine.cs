/*
 * Page controller for the payable line report. Initialize places a currency list, a line data
 * provider that shares the page's parameter object, and a report name in the context, and
 * GetPageInfo supplies the page title. The currency list is selected by the page's Cid; when Cid
 * is "0", an "all currencies" entry with cid 0 is put at the head of the list.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using Galbenia.Web.Ajax;
using System.Data;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Line
{
    /// <summary>
    /// ArApAccountPayableLine 的摘要说明。
    /// </summary>
    public class ArApAccountPayableLine : ReportBaseController<ArApAccountPayableLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["accurrency"] = GetAC_CURRENCY();
            Context["ArApCxListDataSource"] = new ArApAccountPayableLineDataProvider(base.pageParams);
            Context["reportname"] = "应收线型查询";

        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "应付查询线型表",
            };
        }

        /// <summary>
        /// 币种数据源
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // The context comes from an IoC-resolved factory, not from a data provider, and it is
            // disposed once the list is built.
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var qp = new SqlDbParameters();
                qp.Add("@cid", base.pageParams.Cid);
                // Returns only rows whose cid equals the page's Cid. For a specific id such as
                // "3", the list holds that currency alone.
                var accMoney = (IHashObjectList)dbContext.Select(@"SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", qp);
                // The check is a string comparison against "0". When it matches, the "all
                // currencies" entry is inserted at index 0, ahead of any rows the query returned.
                if (base.pageParams.Cid == "0")
                {
                    accMoney.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                }
                return accMoney;
            }
        }
    }
}
