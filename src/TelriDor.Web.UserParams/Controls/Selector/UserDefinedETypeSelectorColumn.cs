/*
 * Configures an EType selector column: the SelectorColumn element is kept, and the client handlers
 * that fetch the selector page and receive the chosen value are named.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{

    public class UserDefinedETypeSelectorColumn : SelectorColumn
    {

        public UserDefinedETypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyETypeSelectorPage");
            // Column-specific selection handler; the page handler is shared with the edit class.
            SetXAttribute("OnSelectorSelected", "doDiyColumnETypeSelectorSelected");
        }
    }
}
