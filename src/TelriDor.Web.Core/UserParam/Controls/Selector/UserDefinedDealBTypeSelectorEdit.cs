/*
 * Adds selector attributes to a basic-area selector edit for this field type. They are added only
 * when FromField is empty, which is when SelectorEdit emits a SelectorEdit node rather than a
 * TextEdit.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedDealBTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedDealBTypeSelectorEdit() : base() { }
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
                SetXAttribute("OnGetSelectorPage", "doGetDiyDealBTypeSelectorPage");
                // The edit uses the doDiyDealBTypeSelectorSelected handler, while the column
                // variant uses doDiyColumnDealBTypeSelectorSelected; both use the same page
                // handler.
                SetXAttribute("OnSelectorSelected", "doDiyDealBTypeSelectorSelected");
            }
        }
    }
}
