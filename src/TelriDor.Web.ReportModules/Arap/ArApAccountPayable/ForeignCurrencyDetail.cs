/*
 * Page controller for the foreign-currency detail report. After base initialization it places the
 * page parameters' UserCode and FullName into the context as busercode and bfullname. It also
 * places a ForeignCurrencyDetailDataProvider built on that same parameter object under
 * ArApCxListDataSource.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable
{
    public class ForeignCurrencyDetail : ParamsPagerController<ForeignCurrencyDetailPageParam>
    {
			public override void Initialize()
			{
				base.Initialize();
                Context["busercode"] = base.pageParams.UserCode;
                Context["bfullname"] = base.pageParams.FullName;
                Context["ArApCxListDataSource"] = new ForeignCurrencyDetailDataProvider(base.pageParams);
            }
    }
}
