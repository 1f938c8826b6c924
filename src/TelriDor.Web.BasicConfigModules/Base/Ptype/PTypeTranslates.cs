/*
 * Opens a product's unit conversion page and hands the view a pager data source built from the
 * page parameters' Id and Uid.
 */
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class PtypeTranslates : ParamsPagerController<PtypeTranslatesPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Units"] = new PTypeTransRatesPagerDataSource(pageParams.Id,pageParams.Uid);
            
            
        }
    }
}
