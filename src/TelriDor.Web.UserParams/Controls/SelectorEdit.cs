/*
 * Builds the shared selector edit element, which every typed selector edit subclass reuses while
 * adding its own handler names.
 */
using System.Xml.Linq;

namespace TelriDor.Web.UserParams.Controls
{
    public class SelectorEdit:EditControl
    {
        public SelectorEdit()
        { }
        public override void CreatXElement()
        {

            base.CreatXElement();
            _controlXElement = XElement.Parse("<SelectorEdit/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
