/*
 * Serves the fee type picker. Initialize forces the page parameters to the expense type with the
 * ap prefix type before building the list data provider from them. GetAccounIsUse passes its
 * arguments straight to IPublicAppService.
 */
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class FeeTypeSelector : ParamsPagerController<FeeTypeSelectorPageParams>
    {
        public IPublicAppService PublicAppService { get; }

        public FeeTypeSelector()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // These are set before the provider is created, so it sees them whatever the request
            // sent.
            pageParams.Type = "expense";
            pageParams.PreType = "ap";

            Context["PagerDataSource"] = new FeeTypeSelectorDataProvider(pageParams);
            Context["MultAType"] = pageParams.ATypeInfo;
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }
    }
}
