/*
 * Makes a number edit for user-defined fields that uses the NumberEdit element and fixes decimal
 * precision at 20 and scale at 10.
 */
namespace TelriDor.Web.UserParams.Controls
{
    public class UserDefinedNumberEdit : NumberEdit
    {
        public UserDefinedNumberEdit()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("DecimalPrecision", 20);
            SetXAttribute("DecimalScale", 10);
        }
    }
}
