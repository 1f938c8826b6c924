/*
 * Page controller for the bill settlement analysis report. Initialize runs the base setup and then
 * fills the view context with three things: today's date as both the start and end default, a data
 * provider built from the page parameters, and a currency list for the filter. GetLoadUrl is a web
 * method the page calls to find where to open a bill of a given type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.ReportModules.Arap.ArApJsCx
{
    public class ArApJsCxList : ReportBaseController<ArApJsCxListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["startDate"] = ApplicationUtil.GetCruDate();
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["ArApJsCxListDataSource"] = new ArApJsCxListDataProvider(this.pageParams);

            Context["accurrency"] = GetAC_CURRENCY();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "单据结算分析"
            };
        }

        /// <summary> 币种  </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList list = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                // Puts a row with cid 0, labelled as all currencies, at the top of the list so the
                // filter has an unrestricted choice; this row has no rate key.
                list.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return list;
            }
        }
        /// <summary>
        /// 获取Bill加载路径
        /// </summary>
        [WebMethod()]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
