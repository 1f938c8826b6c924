/*
 * Template for language tables: Language creates a new dictionary on every call and lets the
 * subclass fill it through LanguageConfig.
 */
using System.Collections.Generic;
namespace TelriDor.Web.BillPublicService.Auditing
{
    public abstract class LanguageManager : ILanguage
    {
        protected abstract void LanguageConfig(IDictionary<string, string> item);
        public IDictionary<string, string> Language()
        {
            IDictionary<string, string> item = new Dictionary<string, string>();
            LanguageConfig(item);
            return item;
        }
    }
}
