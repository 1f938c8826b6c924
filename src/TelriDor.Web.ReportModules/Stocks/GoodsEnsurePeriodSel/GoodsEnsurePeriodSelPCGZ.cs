/*
 * Controller for the goods batch tracking report, which requires login. Initialize puts a data
 * provider built from the page parameters and the bill type list into the page Context. GetLoadUrl
 * is an Ajax method that returns SelectorUtilsService's load URL for a given bill type number.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.GoodsEnsurePeriodSel
{
    /// <summary>
    /// 商品批次跟踪
    /// </summary>

    [Galbenia.Web.Script.NeedLoginAttribute]
    public class GoodsEnsurePeriodSelPCGZ : ReportBaseController<GoodsEnsurePeriodSelPCGZPageParam>
	{
        /// <summary>
        ///     初始化方法
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();


            Context["DataSource"] = new GoodsEnsurePeriodSelPCGZDataProvider(pageParams);
            Context["billtypes"] = ApplicationUtil.GetBillTypeList();

        }

        /// <summary>
        ///     获取页面信息
        /// </summary>
        /// <returns>
        ///     <see cref="ReportPageInfo" />
        /// </returns>
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo info = new ReportPageInfo();
            info.PageTitle = "商品批次跟踪";
            return info;
        }

        [WebMethodAttribute()]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
