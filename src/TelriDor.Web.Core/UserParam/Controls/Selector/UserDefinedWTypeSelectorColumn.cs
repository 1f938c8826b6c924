/*
 * Configures a grid selector column for full-name lookups. When the user parameter has no
 * FromField, it sets DisplayField to billdiyfullname_ plus the lower-cased DisplayField (Ud26
 * gives billdiyfullname_ud26) and wires three client handlers, one of them for paste.
 */
using TelriDor.Web.Core.UserParam.Controls;
namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedWTypeSelectorColumn : SelectorColumn
    {
        public UserDefinedWTypeSelectorColumn() { }

        public override void CreatXElement()
        {
            base.CreatXElement();
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // DisplayField must not be null on this path, since ToLower is called on it.
            if (_userParam.FromField.IsNullOrEmpty())
            {
                SetXAttribute("DisplayField", "billdiyfullname_" + _userParam.DisplayField.ToLower());
                SetXAttribute("OnGetSelectorPage", "doGetDiyWTypeSelectorPage");
                SetXAttribute("OnSelectorPasted", "doGetDiyWTypeSelectorPasted");
                SetXAttribute("OnSelectorSelected", "doDiyColumnWTypeSelectorSelected");
            }
        }
    }

}
