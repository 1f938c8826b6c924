/*
 * Builds the XML element for a number edit control, changing only the element tag and keeping
 * every attribute the edit base sets.
 */
using System.Xml.Linq;

namespace TelriDor.Web.UserParams.Controls
{
    public class NumberEdit : EditControl
    {
        public NumberEdit()
        { }
        public override void CreatXElement()
        {

            base.CreatXElement();
            _controlXElement = XElement.Parse("<NumberEdit/>");

        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
