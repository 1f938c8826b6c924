/*
 * Opens a multi-select group selector page. Its only setup is a data provider built from the page
 * parameters, stored in Context as DataSource.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
   public class MultLimitGroupSelector:ParamsPagerController<MultLimitGroupSelectorPageParam>
   {
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new MultLimitGroupSelectorDataProvider(this.pageParams);
        }
    }
}
