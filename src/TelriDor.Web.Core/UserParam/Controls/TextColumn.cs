/*
 * Describes a plain text column of a table body as an empty TextColumn node set after the base
 * element step, with only the base attributes; user-defined text columns extend it.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 表体列：文本列
    /// </summary>
    public class TextColumn : ColumnControl
    {
        public TextColumn() : base()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<TextColumn/>");
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
