/*
 * Configures a DealBType selector edit by keeping the SelectorEdit element and naming the client
 * handlers that load the selector page and react to a selection.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedDealBTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedDealBTypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyDealBTypeSelectorPage");
            // Differs from the column variant only in this selection handler name.
            SetXAttribute("OnSelectorSelected", "doDiyDealBTypeSelectorSelected");
        }
    }
}
