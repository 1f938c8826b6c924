/*
 * Configures a KType selector column, leaving the SelectorColumn element alone and adding the
 * client handler names for getting the selector page and for a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedKTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedKTypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyKTypeSelectorPage");
            // Column-specific selection handler; the same page handler serves the edit variant.
            SetXAttribute("OnSelectorSelected", "doDiyColumnKTypeSelectorSelected");
        }
    }
}
