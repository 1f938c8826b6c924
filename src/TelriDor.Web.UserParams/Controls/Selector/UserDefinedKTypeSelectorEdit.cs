/*
 * Configures a KType selector edit, leaving the SelectorEdit element alone and adding the client
 * handler names for getting the selector page and for a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedKTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedKTypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyKTypeSelectorPage");
            // The edit-side selection handler, which differs from the column one.
            SetXAttribute("OnSelectorSelected", "doDiyKTypeSelectorSelected");
        }
    }
}
