/*
 * Carries a language id together with its default text value.
 */
namespace Galbenia.Web.Admin.Common
{
    public class LangTextDic
    {
        public string LangId { get; set; }
        public string DefaultValue { get; set; }
    }
}
