/*
 * Extends TextEdit for user-defined text fields by adding a fixed MaxLength of 1000 after the base
 * attributes; the element step is unchanged.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Text
{
    public class UserDefinedTextEdit : TextEdit
    {
        public UserDefinedTextEdit() : base()
        {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("MaxLength", 1000);
        }
    }
}
