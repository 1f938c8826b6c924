/*
 * Page parameters for the cargo edit page: an integer Id, a page id string, and sort field and
 * sort order strings.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.Cargo.PageRefrences
{
    public class CargoEditPageParams : PageBaseParams
    {
        public int Id { get; set; }

        public string PageId { get; set; }

        public string Sort { get; set; }

        public string Order { get; set; }
    }
}
