/*
 * Both overrides only call the NumberEdit versions, so this class yields the same NumberEdit node
 * and attributes as its parent.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Number
{
    public class UserDefinedNumberEdit : NumberEdit
    {
        public UserDefinedNumberEdit() : base() { }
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
