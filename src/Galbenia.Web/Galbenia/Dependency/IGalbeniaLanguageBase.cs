namespace Galbenia.Dependency
{
    /// <summary>
    /// The program's display texts by key, in the language loaded for the signed-in account.
    /// </summary>
    public interface IGalbeniaLanguageBase
    {
        void InitLang(string langKey = "CN");

        /// <summary>
        /// The text of key; empty for an unknown key, null when no language could be loaded.
        /// </summary>
        string GetLangStr(string key);
    }
}
