/*
 * Builds the XML element for a text edit control, changing only the element tag and keeping the
 * edit base attributes.
 */
using System.Xml.Linq;
namespace TelriDor.Web.UserParams.Controls
{
    public class TextEdit:EditControl
    {
        public TextEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<TextEdit/>");

        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
