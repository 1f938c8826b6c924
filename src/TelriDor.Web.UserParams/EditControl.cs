/*
 * Edit-field control: on top of the base attributes it sets Label to the display name plus a
 * full-width colon, Tag to FromField when non-empty, and LabelStyle for required inputs.
 */
namespace TelriDor.Web.UserParams
{
    public class EditControl : Control
    {
        public EditControl()
        {
        }

        public override void CreatXElement()
        {
            base.CreatXElement();
        }


        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("Label", _userParam.DisplayName + "：");
            if (!string.IsNullOrEmpty(_userParam.FromField))
            {
                SetXAttribute("Tag",_userParam.FromField);
            }
            if (_userParam.IsMustInput)
            {
                SetXAttribute("LabelCssClass","LabelStyle");
            }
        }
    }
}
