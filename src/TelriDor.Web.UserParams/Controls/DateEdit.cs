/*
 * Builds the XML element for a date edit control and, on top of the edit base attributes, marks
 * its value type as a string.
 */
using System.Xml.Linq;

namespace TelriDor.Web.UserParams.Controls
{
    public class DateEdit :EditControl
    {
        public DateEdit()
        { }
        public override void CreatXElement()
        {

            base.CreatXElement();
            _controlXElement = XElement.Parse("<DateEdit/>");

        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // Set after the base attributes have been applied, so it comes last in the attribute
            // setup.
            SetXAttribute("ValueType","String");
        }
    }
}
