/*
 * Page controller marked with NeedLogin whose initialization adds nothing beyond the base
 * PageController setup.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web;
using TelriDor.Repository;
using TelriDor.DbConnection;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    /// <summary>
    /// 商品档案表格
    /// </summary>
    [NeedLogin]
    public class PtypeLineCondition : PageController
    {

        public override void Initialize()
        {
            // Only delegates to the base, so this page behaves exactly like PageController's own
            // initialization.
            base.Initialize();
           
        }

    }
}
