/*
 * Describes a date column of a table body as XML. CreatXElement runs the base step and then sets
 * the node to an empty DateColumn tag. CreatXElementAttribute adds the base attributes first and
 * then this column's own.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 表体列：日期列
    /// </summary>
    public class DateColumn : ColumnControl
    {
        public DateColumn() : base()
        {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<DateColumn/>");
        }

        /// <summary>
        /// 给XElement添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // Sorting is turned off only when IsReportUserDefine is exactly 1; other values leave
            // AllowSort unset here.
            if (_userParam.IsReportUserDefine == 1)
                SetXAttribute("AllowSort", false);
            SetXAttribute("ValueType", "String");
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
}
