/*
 * Adds selector attributes to a basic-area selector edit for this field type. They are added only
 * when FromField is empty, which is when the parent builds a SelectorEdit rather than a TextEdit.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedDTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedDTypeSelectorEdit() : base() { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (StringExtensions.IsNullOrEmpty(_userParam.FromField))
            {
                SetXAttribute("DisplayField", "billdiyfullname_" + _userParam.DisplayField.ToLower());
                SetXAttribute("OnGetSelectorPage", "doGetDiyDTypeSelectorPage");
                // The selected handler differs from the column variant, which uses
                // doDiyColumnDTypeSelectorSelected; the page handler is shared.
                SetXAttribute("OnSelectorSelected", "doDiyDTypeSelectorSelected");
            }
        }
    }
}
