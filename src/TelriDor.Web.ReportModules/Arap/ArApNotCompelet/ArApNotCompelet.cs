    /*
     * Page controller for the query of receipt and payment bills that are not fully settled.
     * Initialize sets the default date range from the first day of the month to today and builds
     * the data provider from the page parameters. It also puts the IfSType setting, a currency
     * list and the print, export and search permission flags into the view context. GetPageInfo
     * supplies the page ID and title, and GetLoadUrl lets the page find where to open a bill of a
     * given type.
     */
    using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
    using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Linq;
    using System.Web;
using Galbenia.Web.Ajax;
namespace TelriDor.Web.ReportModules.Arap.ArApNotCompelet
{
	/// <summary> 未完全结算收付款单 </summary>
    public class ArApNotCompelet : ReportBaseController<ArApNotCompeletPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = ApplicationUtil.GetCruDate();
            // The provider receives the same pageParams instance this controller was initialized
            // with.
            Context["NotCompeletJsArApPageDataSource"] = new ArApNotCompeletDataProvider(this.pageParams);
            Context["IfStype"] = UserConfigSetting.IfSType;
            Context["accurrency"] = GetAC_CURRENCY();
            //打印、导出、查询权限
            Context["isPrint"] = LimitSetting.LIMIT_UNCOMPLETE_ARAP_BILL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_UNCOMPLETE_ARAP_BILL_EXPORT;
            Context["SEARCH"] = LimitSetting.LIMIT_UNCOMPLETE_ARAP_BILL_SEARCH;
        }
        /// <summary> 重载获取页面信息  </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIIMIT_NOTCOMPLETE_ARAP",
                PageTitle = "未完全结算收付款单查询"
            };
        }
        /// <summary> 币种  </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList list = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                // Puts a cid 0 "all currencies" row at the top of the currency list; this row has
                // no rate.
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
