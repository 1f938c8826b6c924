/*
 * Extends TextColumn for user-defined text fields. After the base attributes, it disables sorting
 * when IsReportUserDefine is 1, caps input at 1000 characters, and copies the field's UdColumn,
 * CanSetUDFormula and FormulaContentSource flags.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Text
{
    public class UserDefinedTextColumn : TextColumn
    {
        public UserDefinedTextColumn() : base() {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();

        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (_userParam.IsReportUserDefine == 1)
                SetXAttribute("AllowSort", false);
            SetXAttribute("MaxLength", 1000);
            SetXAttribute("UdColumn", _userParam.UdColumn);
            SetXAttribute("CanSetUDFormula", _userParam.CanSetUDFormula);
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
}
