/*
 * Describes a plain text control for the basic information area as an empty TextEdit node set
 * after the base element step, with only the base attributes added.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 基本信息区：文本控件
    /// </summary>
    public class TextEdit : EditControl
    {
        public TextEdit() : base()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<TextEdit/>");
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
