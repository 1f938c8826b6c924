/*
 * Carries a Controller, its ControlerName and PageParams text together, with no logic.
 */
namespace Galbenia.Web.Script.UI
{
    public class ConfigIdCreatorEntity
    {
        public Controller Controller { get; set; }
        public string ControlerName { get; set; }
        public string PageParams { get; set; }
    }
}
