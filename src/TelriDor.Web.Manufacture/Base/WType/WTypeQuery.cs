/*
 * Page controller whose Initialize only calls the base Page initialization; it sets no context
 * values and exposes no Ajax methods.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.WType;

namespace TelriDor.Web.Manufacture.Base.WType
{
    /// <summary>
    /// Page控制端.
    /// </summary>
    public class WTypeQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
