
/*
 * Adds edit-box attributes to the base ones: a Label of DisplayName followed by a full-width
 * colon, a Tag from FromField when it is non-empty, and LabelCssClass set to LabelStyle for
 * required fields.
 */
namespace TelriDor.Web.Core.UserParam
{    
    /// <summary>
    /// 编辑框
    /// </summary>
    public class EditControl : Control
    {
        public EditControl()
        {

        }

        public override void CreatXElement()
        {
            base.CreatXElement();
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("Label", _userParam.DisplayName + "：");//显示名称
            if (!string.IsNullOrEmpty(_userParam.FromField))//对照字段
            {
                SetXAttribute("Tag", _userParam.FromField);
            }
            if (_userParam.IsMustInput)//是否必填
            {
                SetXAttribute("LabelCssClass", "LabelStyle");
            }
           
        }
    }
}
