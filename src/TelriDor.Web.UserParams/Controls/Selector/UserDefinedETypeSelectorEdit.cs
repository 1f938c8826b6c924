/*
 * Configures an EType selector edit: the SelectorEdit element is kept, and the client handlers
 * that fetch the selector page and receive the chosen value are named.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{

    public class UserDefinedETypeSelectorEdit : SelectorEdit
    {
        public UserDefinedETypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyETypeSelectorPage");
            // The edit-side selection handler, distinct from the column one.
            SetXAttribute("OnSelectorSelected", "doDiyETypeSelectorSelected");
        }
    }
}
