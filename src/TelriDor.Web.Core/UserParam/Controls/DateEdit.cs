/*
 * Describes a date control for the basic information area. The base element step runs first and is
 * followed by an empty DateEdit node, and attribute creation adds the base attributes plus a
 * String ValueType.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 基本信息区：日期控件
    /// </summary>
    public class DateEdit : EditControl
    {
        public DateEdit() : base()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<DateEdit/>");
        }

        /// <summary>
        /// 创建控件节点后给控件节点添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("ValueType", "String");
        }
    }
}
