using Galbenia.Dependency;

namespace Galbenia.Language
{
    /// <summary>
    /// Display texts through the registered IGalbeniaLanguageBase.
    /// </summary>
    public static class AppLanguage
    {
        private static IGalbeniaLanguageBase Language
        {
            get
            {
                var ioc = IocManager.Instance;
                return ioc != null && ioc.IsRegistered<IGalbeniaLanguageBase>() ? ioc.Resolve<IGalbeniaLanguageBase>() : null;
            }
        }

        /// <summary>
        /// (Re)loads the texts of langKey.
        /// </summary>
        public static void InitLang(string langKey)
        {
            Language?.InitLang(langKey);
        }

        /// <summary>
        /// The text of key, or defaultText when the language has none.
        /// </summary>
        public static string GetText(string key, string defaultText)
        {
            string text = Language?.GetLangStr(key);
            return string.IsNullOrEmpty(text) ? defaultText : text;
        }
    }
}
