/*
 * Builds the XML element for a date column, keeping the column base attributes unchanged and only
 * supplying its own element tag.
 */
using System.Xml.Linq;
namespace TelriDor.Web.UserParams.Controls
{
    public class DateColumn:ColumnControl
    {
        public DateColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();

            // Assigned after the base call, so this tag replaces any element the base left in
            // _controlXElement.
            _controlXElement = XElement.Parse("<DateColumn/>");         
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();

        }
    }
}
