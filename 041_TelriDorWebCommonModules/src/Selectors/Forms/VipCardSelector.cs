using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviders.Lookup.Interrupters;
using TelriDor.Web.Core.DataProviders.Lookup.Validators;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using Galbenia.Web.Caching;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Json;
using Galbenia.Web.Script.Debug;
using TelriDor.Web.Core.DataProviders.Query;
using TelriDor.Web.Core.DataProviders.Lookup.Common;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Security.Cryptography;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Card picker with paging; the header checkbox appears only when multi-select is allowed.
    /// </summary>
    public class VipCardSelector : DbPage<VipCardSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            this.Context["PagerNumericButtonCount"] = 5;
            this.Context["PagerDataSource"] = new VipCardSelectorDataProvider(pageParams);
        }
    }
}
