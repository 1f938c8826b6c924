/*
 * Configures an SType selector column by keeping the SelectorColumn element and adding the client
 * handler names for fetching the selector page and handling the selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedSTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedSTypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiySTypeSelectorPage");
            // Column-specific selection handler; the page handler is shared with the edit class.
            SetXAttribute("OnSelectorSelected", "doDiyColumnSTypeSelectorSelected");
        }
    }
}
