/*
 * Builds the basic-area node for selector-type fields and chooses the tag from FromField after the
 * base element step. Attribute creation adds only the base attributes, and subclasses add the
 * selector ones.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 数据选择控件 用于基本信息区，主要用于收发类别，资金项目，业务类别，部门，单位等类型
    /// </summary>
    public class SelectorEdit : EditControl
    {
        public SelectorEdit() : base()
        {

        }

        /// <summary>
        /// 创建控件节点
        /// </summary>
        public override void CreatXElement()
        {
            base.CreatXElement();
            // An empty FromField yields a SelectorEdit node. Otherwise a TextEdit is used, and
            // subclass selector attributes are skipped by the same test.
            if (StringExtensions.IsNullOrEmpty(_userParam.FromField))
                _controlXElement = XElement.Parse(@"<SelectorEdit />");
            else
                _controlXElement = XElement.Parse(@"<TextEdit />");
        }

        /// <summary>
        /// 给XElement添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
        }
    }
}
