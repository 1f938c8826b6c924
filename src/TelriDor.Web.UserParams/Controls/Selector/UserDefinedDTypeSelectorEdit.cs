/*
 * Configures a DType selector edit: the SelectorEdit element stays as is, and the client handlers
 * for fetching the selector page and handling a selection are named.
 */
namespace TelriDor.Web.UserParams.Controls.Selector
{
    public class UserDefinedDTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedDTypeSelectorEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("OnGetSelectorPage", "doGetDiyDTypeSelectorPage");
            // Unlike the column variant, this selection handler name has no column part.
            SetXAttribute("OnSelectorSelected", "doDiyDTypeSelectorSelected");
        }
    }
}
