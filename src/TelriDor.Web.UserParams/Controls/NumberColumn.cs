/*
 * Builds the XML element for a number column; it keeps the column base attributes and only
 * replaces the element with its own tag.
 */
using System.Xml.Linq;

namespace TelriDor.Web.UserParams.Controls
{
    public class NumberColumn:ColumnControl
    {
        public NumberColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
            // Must follow the base call so that this tag, not the base one, is what remains.
            _controlXElement = XElement.Parse("<NumberColumn/>");         
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
