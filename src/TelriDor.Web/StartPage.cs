/*
 * Page subclass whose initialization only runs the base Page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web
{
    public class StartPage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
