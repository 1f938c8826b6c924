/*
 * Builds the shared selector column element; the typed selector column subclasses inherit this tag
 * and only add handler attributes.
 */
using System.Xml.Linq;

namespace TelriDor.Web.UserParams.Controls
{
    public class SelectorColumn:ColumnControl
    {
        public SelectorColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
            // Replaces whatever element the base call produced.
            _controlXElement = XElement.Parse("<SelectorColumn/>");

        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
