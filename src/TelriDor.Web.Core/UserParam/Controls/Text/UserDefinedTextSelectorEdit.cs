/*
 * Describes a basic-area text edit that can open a selector, always as a SelectorEdit node. It
 * derives from EditControl, not SelectorEdit, so no FromField switch changes the tag. The
 * attribute step picks handlers by SelectorGroup and may add a group Tag.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls.Text
{
    public class UserDefinedTextSelectorEdit : EditControl
    {
        public UserDefinedTextSelectorEdit() : base()
        {
        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<SelectorEdit />");
        }
        /// <summary>
        /// 给XElement添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // Either flag turns on hand input. When both are present, a SelectorGroup above 0
            // decides the handlers over IsTextSelector.
            if (_userParam.IsTextSelector || _userParam.SelectorGroup> 0)
            {
                SetXAttribute("AllowHandInput", true);
                //当有绑定笔关子组件时 用基础选择组件接口  否则用自定义组建接口
                SetXAttribute("OnGetSelectorPage", _userParam.SelectorGroup> 0?"doGetBaseTextSelectorPage":"doGetDiyTextSelectorPage");
                SetXAttribute("OnSelectorSelected", _userParam.SelectorGroup > 0 ? "doGetBaseTextSelectorSelected" : "doDiyTextSelectorSelected");
            }
            if (_userParam.SelectorGroup > 0 && StringExtensions.IsNotNullOrEmpty(_userParam.FromColumn)&& StringExtensions.IsNotNullOrEmpty(_userParam.FromField))
            {
                SetXAttribute("AutoFocusNext", true);
                // Both names are lower-cased and trimmed, so FromColumn " Dept " and FromField
                // "Code" give {group:'dept',field:'code'}.
                SetXAttribute("Tag", "{group:'" + _userParam.FromColumn.ToLower().Trim()+ "',field:'" + _userParam.FromField.ToLower().Trim()+"'}");
            }
            
        }
    }
}
