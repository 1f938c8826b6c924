/*
 * Configures a single edit selector for full-name lookups. With no FromField, it sets DisplayField
 * to billdiyfullname_ plus the lower-cased DisplayField and wires the page and selected handlers,
 * with no paste handler.
 */
using TelriDor.Web.Core.UserParam.Controls;
using System;

namespace TelriDor.Web.Core.UserParam.Controls.Selector
{
    public class UserDefinedWTypeSelectorEdit : SelectorEdit
    {
        public UserDefinedWTypeSelectorEdit()
        { }

        public override void CreatXElement()
        {
            base.CreatXElement();
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // DisplayField must not be null here, because ToLower is called on it.
            if (_userParam.FromField.IsNullOrEmpty() == true )
            {
                SetXAttribute("DisplayField", "billdiyfullname_" + _userParam.DisplayField.ToLower());
                SetXAttribute("OnGetSelectorPage", "doGetDiyWTypeSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiyWTypeSelectorSelected");
            }
        }
    }
}
