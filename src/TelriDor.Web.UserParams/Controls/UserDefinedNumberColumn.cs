/*
 * Makes a number column for user-defined fields: it uses the NumberColumn element, fixes decimal
 * precision at 20 and scale at 10, and sets FormulaContentSource to true.
 */
namespace TelriDor.Web.UserParams.Controls
{
    public class UserDefinedNumberColumn:NumberColumn
    {
        public UserDefinedNumberColumn()
        { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // These values are applied after the number column base attributes.
            SetXAttribute("DecimalPrecision", 20);
            SetXAttribute("DecimalScale", 10);
            SetXAttribute("FormulaContentSource", true);//此处不封装，留供用户自己配置
        }
    }
}
