/*
 * Extends the FxNumberColumn node for user-defined number columns. CreatXElement only defers to
 * the parent, and the attribute step adds AllowSort false when IsReportUserDefine is 1.
 */
namespace TelriDor.Web.Core.UserParam.Controls.Number
{
    internal class UserDefinedNumberColumn : FxNumberColumn
    {
        public UserDefinedNumberColumn() : base() { }
        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            if (_userParam.IsReportUserDefine == 1)
                SetXAttribute("AllowSort", false);
        }
    }
}
