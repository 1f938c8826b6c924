/*
 * Supplies a fixed factory name and a new options object on each read, naming the GalbeniaResource
 * base in Galbenia.Languages for zh-CN.
 */
namespace Galbenia.Web.Localization
{
    public class GalbeniaLocalizetion : ILocalizetion
    {
        public string LocalizerFactoryName => "GalbeniaUserLocalizationFactoryDefault";

        public LocalizetionOptions Options => new LocalizetionOptions()
        {
            BaseName = "GalbeniaResource",
            Location = "Galbenia.Languages",
            Culture = "zh-CN"
        };
    }
}
