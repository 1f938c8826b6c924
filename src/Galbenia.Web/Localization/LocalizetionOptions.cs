/*
 * Names a resource base and a location, plus a culture that defaults to zh-CN.
 */
namespace Galbenia.Web.Localization
{
    public class LocalizetionOptions
    {
        public string BaseName { get; set; }
        public string Location { get; set; }
        public string Culture { get; set; } = "zh-CN";
    }
}
