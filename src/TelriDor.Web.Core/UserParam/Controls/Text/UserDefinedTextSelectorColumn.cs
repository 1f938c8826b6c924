/*
 * Describes a table-body text column that can open a selector. The element is always a
 * SelectorColumn node, and the text-selector attributes are added only when IsTextSelector is set.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls.Text
{
    public class UserDefinedTextSelectorColumn : SelectorColumn
    {
        public UserDefinedTextSelectorColumn() : base() { }
        /// <summary>
        /// No base CreatXElement runs here, so neither SelectorColumn's FromField test nor
        /// ColumnControl's element step applies.
        /// </summary>
        public override void CreatXElement()
        {
            //开启后 控件不可使用 屏蔽变通创建SelectColumn
            _controlXElement = XElement.Parse(@"<SelectorColumn/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (_userParam.IsTextSelector)
            {
                SetXAttribute("AllowHandInput", true);
                SetXAttribute("OnGetSelectorPage", "doGetDiyTextSelectorPage");
                SetXAttribute("OnSelectorSelected", "doDiyTextSelectorSelected");
            }
            // These four attributes are set for every field, whether or not it is a text selector.
            SetXAttribute("MaxLength", 1000);
            SetXAttribute("UdColumn", _userParam.UdColumn);
            SetXAttribute("CanSetUDFormula", _userParam.CanSetUDFormula);
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
}
