/*
 * Builds the XML element for a text column, changing only the element tag and keeping the column
 * base attributes.
 */
using System.Xml.Linq;
namespace TelriDor.Web.UserParams.Controls
{
    public class TextColumn:ColumnControl
    {
        public TextColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<TextColumn/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
