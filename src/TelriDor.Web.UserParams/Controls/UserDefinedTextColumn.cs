/*
 * Adds nothing to TextColumn: both overrides only call the base, so it yields the same element and
 * attributes.
 */
namespace TelriDor.Web.UserParams.Controls
{
    public class UserDefinedTextColumn : TextColumn
    {
        public UserDefinedTextColumn()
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
