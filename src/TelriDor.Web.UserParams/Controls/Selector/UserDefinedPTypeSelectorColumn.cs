/*
 * Configures a PType selector column that keeps the SelectorColumn element and names the client
 * handlers used to load the selector page and process a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedPTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedPTypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyPTypeSelectorPage");
            // Column-specific selection handler; the page handler is the same one the edit variant
            // uses.
            SetXAttribute("OnSelectorSelected", "doDiyColumnPTypeSelectorSelected");
        }
    }
}
