/*
 * Page whose setup consists only of the base class's Initialize call.
 */
using System.Web;

namespace TelriDor.VelraLia
{
    public class Default : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
