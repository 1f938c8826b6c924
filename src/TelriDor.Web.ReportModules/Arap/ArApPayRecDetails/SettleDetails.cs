/*
 * Page controller for the settlement detail of one bill. Initialize puts three kinds of data into
 * the view context: a data provider for the detail grid, a header table from GetData, and the bill
 * number id, balance type and bill type from the page parameters. GetLoadUrl returns where to open
 * a bill of a given type.
 */
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Web.Exceptions;
using TelriDor.Versions;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Arap.ArApPayRecDetails
{
    /// <summary>
    /// 结算明细表
    /// </summary>
    public class SettleDetails : ReportBaseController<SettleDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["BalanceProcessDataSource"] = new SettleDetailsDataProvider(pageParams);
            // A second provider is built only to run GetData, which queries at once with the given
            // id.
            Context["data"] = new SettleDetailsDataProvider(pageParams).GetData(pageParams.Billnumberid);
            Context["billnumberid"] = pageParams.Billnumberid;
            Context["balancetype"] = pageParams.BalanceType;
            Context["billtype"] = pageParams.BillType;
        }
        /// <summary>
        /// 获取Bill加载路径
        /// </summary>
        [WebMethod()]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }





        /// <summary> 重载获取页面信息  </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "结算明细表"
            };
        }
    }
}
