/*
 * Prepares the foreign currency detail page: after base initialization, it puts the page's user
 * code and full name into the context, plus a ForeignCurrencyDetailDataProvider built on the same
 * pageParams object.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    /// <summary>
    /// 外币明细表查询——树形
    /// </summary>
    public class ForeignCurrencyDetail : ParamsPagerController<ForeignCurrencyDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["busercode"] = pageParams.UserCode;
            Context["bfullname"] = pageParams.FullName;
            Context["ArApCxListDataSource"] = new ForeignCurrencyDetailDataProvider(pageParams);
        }



    }
}
