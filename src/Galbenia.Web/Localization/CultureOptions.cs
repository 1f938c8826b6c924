/*
 * Holds a culture name, which is zh-CN unless it is set.
 */
namespace Galbenia.Web.Localization
{
    public class CultureOptions
    {
        public string Culture { get; set; } = "zh-CN";
 
    }
}
