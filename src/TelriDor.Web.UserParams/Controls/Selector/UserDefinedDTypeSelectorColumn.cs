/*
 * Configures a DType selector column: it keeps the SelectorColumn element and adds the names of
 * the client handlers that fetch the selector page and receive the selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedDTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedDTypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // The page handler is shared with the edit variant, while the selection handler is
            // specific to columns.
            SetXAttribute("OnGetSelectorPage", "doGetDiyDTypeSelectorPage");
            SetXAttribute("OnSelectorSelected", "doDiyColumnDTypeSelectorSelected");
        }
    }
}
