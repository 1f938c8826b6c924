/*
 * Describes a number column of a table body as an FxNumberColumn node. After the base attributes,
 * it copies the field's ColumnTypeName into TypeName and its FormulaContentSource flag onto the
 * node.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 表体列：数字列（金额，整数，小数）
    /// </summary>
    class FxNumberColumn : ColumnControl
    {
        public FxNumberColumn() : base()
        {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<FxNumberColumn/>");
        }

        /// <summary>
        /// 给XElement添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("TypeName", _userParam.ColumnTypeName);
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
    
}
