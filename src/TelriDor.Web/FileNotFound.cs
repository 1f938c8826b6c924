/*
 * Page with no behaviour beyond the base Page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web
{
    public class FileNotFound : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
