/*
 * Describes a number control for the basic information area as an empty NumberEdit node set after
 * the base element step, with only the base attributes added.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 基本信息区：数字控件（金额，整数，小数）
    /// </summary>
    public class NumberEdit : EditControl
    {
        public NumberEdit() : base()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<NumberEdit/>");
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
