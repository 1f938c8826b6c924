/*
 * Extends the culture options with a resource path that defaults to empty.
 */
namespace Galbenia.Web.Localization
{
    public class LocalizationOptions : CultureOptions
    {
        public string ResourcesPath { get; set; } = string.Empty;
    }
}
