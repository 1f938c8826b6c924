/*
 * Configures a DealBType selector column by keeping the SelectorColumn element and naming the
 * client handlers that load the selector page and react to a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedDealBTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedDealBTypeSelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyDealBTypeSelectorPage");
            // A column-specific selection handler; the page handler matches the edit variant.
            SetXAttribute("OnSelectorSelected", "doDiyColumnDealBTypeSelectorSelected");
        }
    }
}
