using System.Web;

using Galbenia.Web.Script;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script.UI;

namespace Galbenia.Dress {
    /// <summary>
    /// Registers DressGrid2 so its markup tag can be resolved through the shared "Galbenia.UI" tag
    /// library.
    /// </summary>
    public class DressGrid2TagLibrary : TagLibrary {

        public DressGrid2TagLibrary()
        {
            RegisterTag(typeof(DressGrid2));

        }

        /// <summary>
        /// Merges into the existing "Galbenia.UI" library rather than registering a separate one, so
        /// pages keep the same tag prefix.
        /// </summary>
        public static void Register() {
            Platform.GetTagLibrary("Galbenia.UI").Merge(
                new DressGrid2TagLibrary());
        }

    }
}
