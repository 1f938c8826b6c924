/*
 * Adds a Caption attribute holding the field's display name to the base Control attributes for
 * column-type controls.
 */
namespace TelriDor.Web.UserParams
{
    public class ColumnControl : Control
    {
        public ColumnControl()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
             SetXAttribute("Caption", _userParam.DisplayName);
        }
      
    }
}
