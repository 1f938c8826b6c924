/*
 * Configures a PType selector edit that keeps the SelectorEdit element and names the client
 * handlers used to load the selector page and process a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedPTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedPTypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyPTypeSelectorPage");
            // The edit-side selection handler, not the column one.
            SetXAttribute("OnSelectorSelected", "doDiyPTypeSelectorSelected");
        }
    }
}
