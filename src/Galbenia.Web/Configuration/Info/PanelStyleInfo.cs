/*
 * Groups a name, several CSS class strings for a panel's caption and body parts, and a
 * rounded-corner parameter string into one mutable value type.
 */
namespace Galbenia.Web.Configuration.Info;

public struct PanelStyleInfo
{
	public string Name { get; set; }
	public string CssClass { get; set; }
	public string IconCssClass { get; set; }
	public string CaptionCssClass { get; set; }
	public string CaptionLeftCssClass { get; set; }
	public string CaptionTextCssClass { get; set; }
	public string CaptionRightCssClass { get; set; }
	public string BodyCssClass { get; set; }
	public string RoundedCornerParams { get; set; }
}
