/*
 * Page controller whose Initialize only runs the base Page initialization and adds no context
 * values.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Domain.Base.WType;

namespace TelriDor.Web.Manufacture.Base.WType
{
    public class WTypeLineCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
