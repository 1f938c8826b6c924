/*
 * Rewrites an existing page control element in place from a user parameter field and returns that
 * same element.
 */
using System.Xml.Linq;
using TelriDor.Web.Core.UserParam;

namespace TelriDor.Web.UserParams
{
    public class PageControl
    {
        public XElement SetAttributeByUserParam(UserParamFieldDto controlUserParam,XElement pageControl)
        {
                // The display name goes to a different attribute by page part: Header sets Label
                // with a full-width colon, Top sets Text, and every other part sets Caption.
                if (controlUserParam.DetailPart== (int)PagePartType.Header)
                {
                    pageControl.SetAttributeValue("Label", controlUserParam.DisplayName + "：");
                }
                else if (controlUserParam.DetailPart == (int)PagePartType.Top)
                {
                    pageControl.SetAttributeValue("Text", controlUserParam.DisplayName );
                }
                else
                {
                    pageControl.SetAttributeValue("Caption", controlUserParam.DisplayName);
                }
                if (controlUserParam.IsDisplay == false)
                {
                    pageControl.SetAttributeValue("Visible", "false");
                }

                if (controlUserParam.IsModifiable == false)
                {
                    pageControl.SetAttributeValue("ReadOnly", "true");
                }
                // A Width of 0 leaves any existing Width attribute unchanged.
                if (controlUserParam.Width!=0)
                {
                    pageControl.SetAttributeValue("Width", controlUserParam.Width);
                }
                // Only Header controls get their required-field style touched; for other parts
                // LabelCssClass is left as it was, and passing null removes the attribute.
                if (controlUserParam.DetailPart==(int)PagePartType.Header&& controlUserParam.IsMustInput == true)
                {
                    pageControl.SetAttributeValue("LabelCssClass", "LabelStyle");
                }
                else if (controlUserParam.DetailPart == (int)PagePartType.Header && controlUserParam.IsMustInput == false)
                {
                    pageControl.SetAttributeValue("LabelCssClass", null);
                }
            return pageControl;
        }
    }
}
