/*
 * A page whose initialization only runs the base page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Api
{
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
