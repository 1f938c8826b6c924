/*
 * Adds nothing to TextEdit: both overrides only delegate to the base, so the output matches a
 * plain text edit.
 */
namespace TelriDor.Web.UserParams.Controls
{
    public class UserDefinedTextEdit : TextEdit
    {
        public UserDefinedTextEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
           
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
           
        }
    }
}
