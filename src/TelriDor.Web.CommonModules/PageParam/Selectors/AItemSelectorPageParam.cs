/*
 * Carries a selector page's filter text, a type string and a parent id on top of the page base.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    public class AItemSelectorPageParam : PageBaseParams
    {
        public string Filter { get; set; }
        public string type { get; set; }
        public string ParId { get; set; }
    }
}
