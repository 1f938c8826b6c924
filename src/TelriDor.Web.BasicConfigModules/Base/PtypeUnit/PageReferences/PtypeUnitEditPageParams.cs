/*
 * Holds parameters for the product unit edit page: the record id, the list page id and sort
 * settings. It builds on PtypeCategoryPageAction.
 */
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.PageActions;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences
{
    public class PTypeUnitEditPageParams : PtypeCategoryPageAction
    {
        public int Id { get; set; }
        public string PageId { get; set; }
        public string Sort { get; set; }
        public string Order { get; set; }
    }    
}
