/*
 * Adds selector attributes to a table-body selector column for this field type. They are set only
 * when FromField is empty, the case in which SelectorColumn emits a SelectorColumn node instead of
 * a TextColumn.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedDealBTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedDealBTypeSelectorColumn() : base() { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (StringExtensions.IsNullOrEmpty(_userParam.FromField))
            {
                // DisplayField is lower-cased and prefixed, so it must be non-null here; for
                // example, CustName becomes billdiyfullname_custname.
                SetXAttribute("DisplayField", "billdiyfullname_" + _userParam.DisplayField.ToLower());
                SetXAttribute("OnGetSelectorPage", "doGetDiyDealBTypeSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiyColumnDealBTypeSelectorSelected");
            }
        }
    }
}
