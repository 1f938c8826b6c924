/*
 * Describes an image column of a table body as an ImageColumn node, with a fixed size, resources
 * off and the formula source flag added after the base attributes.
 */
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam.Controls
{
    /// <summary>
    /// 表体列：图片列
    /// </summary>
    public class ImageColumn : ColumnControl
    {
        public ImageColumn() : base()
        {

        }
        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse(@"<ImageColumn/>");
        }

        /// <summary>
        /// 给XElement添加属性
        /// </summary>
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            // Width and height are fixed at 40 and 20 for every image column and are not taken
            // from the field's Width.
            SetXAttribute("ImageWidth", "40");
            SetXAttribute("ImageHeight", "20");
            SetXAttribute("UseResource", false);
            SetXAttribute("FormulaContentSource", _userParam.FormulaContentSource);
        }
    }
}
