
/*
 * Adds grid-column attributes on top of the base Control ones: the base-info-expand,
 * report-formula and data-type markers, plus a Caption taken from DisplayName.
 */
namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 表格
    /// </summary>
    public class ColumnControl : Control
    {
        public ColumnControl()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            if (_userParam.IsBaseInfoExpand)
            {
                SetXAttribute("BaseInfoExpand", _userParam.IsBaseInfoExpand);//基础信息扩展
            }
            if (_userParam.IsReportFormula)
            {
                SetXAttribute("IsReportFormula", _userParam.IsReportFormula);//报表公式
            }
            // DataType is written unless it is exactly the empty string.
            if (_userParam.DataType != "") { SetXAttribute("DataType", _userParam.DataType); }//数据类型
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("Caption", _userParam.DisplayName);//表格单元显示
        }
    }
}
