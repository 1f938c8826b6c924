/*
 * Configures an SType selector edit by keeping the SelectorEdit element and adding the client
 * handler names for fetching the selector page and handling the selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedSTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedSTypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiySTypeSelectorPage");
            // The edit-side selection handler, which differs from the column variant.
            SetXAttribute("OnSelectorSelected", "doDiySTypeSelectorSelected");
        }
    }
}
