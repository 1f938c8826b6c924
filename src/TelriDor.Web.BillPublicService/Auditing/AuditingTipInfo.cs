/*
 * Language table whose LanguageConfig adds one entry to the dictionary built by
 * LanguageManager.Language.
 */
namespace TelriDor.Web.BillPublicService.Auditing
{
    public class AuditingTipInfo : LanguageManager
    {
        protected override void LanguageConfig (System.Collections.Generic.IDictionary<string, string> item)
        {
            item.Add ("", "");
        }
    }
}
