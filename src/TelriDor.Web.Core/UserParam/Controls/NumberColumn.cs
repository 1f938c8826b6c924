/*
 * Describes a number column of a table body as an empty NumberColumn node set after the base
 * element step; its attribute step adds nothing beyond the base attributes.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 表体列：数字列（金额，整数，小数）
    /// </summary>
    public class NumberColumn : ColumnControl
    {
        public NumberColumn() : base()
        {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<NumberColumn/>");
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
