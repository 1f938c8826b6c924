/*
 * Provides display strings for the current company and account from per-language database tables,
 * cached in a static dictionary shared by all instances. InitLang reads Sys_Language_{langKey} and
 * Sys_RepLanguage, replaces ${name} placeholders with the replacement values, and stores the
 * result under a key built from the session's company and account. GetLangStr looks up an entry by
 * LangID or SystemKey; when nothing is cached for the session, it loads the CN table and tries
 * again.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelriDor.Web.Core.Language
{
    public class GraspLanguageHandle : IGalbeniaLanguageBase
    {
        /// <summary>
        /// Keyed by company and account, not by language, so loading a second language for the same
        /// session replaces the first; writes take a lock on this dictionary.
        /// </summary>
        private static Dictionary<string, List<LanguageBag>> LanguageBags = new Dictionary<string, List<LanguageBag>>();

        public void InitLang(string langKey = "CN")
        {
            // The key is spliced into a table name, so anything other than letters, digits and
            // underscores is rejected and nothing is loaded.
            if (string.IsNullOrEmpty(langKey) || !Regex.IsMatch(langKey, "^[A-Za-z0-9_]+$"))
                return;
            using (var dbContext = IocManager.Instance.Resolve<IDbContextFactory>().Create())
            {
                List<LanguageBag> languageBags = dbContext.Query<LanguageBag>($"select LangID,SystemKey,DisplayKey from Sys_Language_{langKey}").ToList();
                if (languageBags != null && languageBags.Any())
                {
                    List<LanguageReplaceBag> languageReplaceBags = dbContext.Query<LanguageReplaceBag>($"select PlaceholderKey,Value from Sys_RepLanguage").ToList();
                    // The cache is updated only when both queries return rows; if Sys_RepLanguage
                    // is empty, the language rows are dropped and the cache stays as it was.
                    if (languageReplaceBags != null && languageReplaceBags.Any())
                    {
                        this.ReplaceLanguage(languageBags, languageReplaceBags);
                        lock (LanguageBags)
                        {
                            var key = this.GetLanguageBagKey();
                            if (LanguageBags.ContainsKey(key))
                                LanguageBags[key] = languageBags;
                            else
                                LanguageBags.Add(key, languageBags);
                        }
                    }
                }
            }
        }


        public string GetLangStr(string key)
        {
            List<LanguageBag> languageBags;
            if (LanguageBags.TryGetValue(GetLanguageBagKey(), out languageBags))
            {
                var item = languageBags.FirstOrDefault(a => a.LangID == key || a.SystemKey == key);
                // A key with no matching entry yields an empty string.
                return (item == null ? "" : item.DisplayKey).Trim();
            }
            else
            {
                InitLang("CN");
                if (LanguageBags.TryGetValue(GetLanguageBagKey(), out languageBags))
                {
                    var item = languageBags != null ? languageBags.FirstOrDefault(a => a.LangID == key || a.SystemKey == key) : null;
                    return (item == null ? "" : item.DisplayKey).Trim();
                }
                else
                {
                    // Null, unlike the empty string above, means nothing was cached even after
                    // loading CN.
                    return null;
                }

            }
        }


        private string GetLanguageBagKey()
        {
            return $"Company_{SessionManager.CompanyID}_AccountId_{SessionManager.AccountId()}";
        }

        private void ReplaceLanguage(List<LanguageBag> languageBags, List<LanguageReplaceBag> languageReplaceBags)
        {
            // Only entries whose SystemKey or DisplayKey contains ${...} are changed. SystemKey is
            // substituted first so an empty DisplayKey can take its resolved text: SystemKey "Save
            // ${Bill}" with the replacement Bill = "Order" becomes "Save Order", which is then
            // copied into an empty DisplayKey.
            foreach (LanguageBag languageBag in languageBags.Where(a => (a.DisplayKey.Contains("${") && a.DisplayKey.Contains("}")) || (a.SystemKey.Contains("${") && a.SystemKey.Contains("}"))))
            {
                var keys = GetPlaceholder(languageBag.SystemKey);
                if (keys.Length > 0)
                {
                    foreach (var plastr in keys)
                    {
                        languageBag.SystemKey = languageBag.SystemKey.Replace("${" + plastr + "}", languageReplaceBags.FirstOrDefault(a => a.PlaceholderKey == plastr).Value);
                    }
                }
                if (!string.IsNullOrEmpty(languageBag.DisplayKey))
                {
                    keys = GetPlaceholder(languageBag.DisplayKey);
                    if (keys.Length > 0)
                    {
                        foreach (var plastr in keys)
                        {
                            languageBag.DisplayKey = languageBag.DisplayKey.Replace("${" + plastr + "}", languageReplaceBags.FirstOrDefault(a => a.PlaceholderKey == plastr).Value);
                        }
                    }
                }
                else
                {
                    languageBag.DisplayKey = languageBag.SystemKey;
                }
            }
        }

        private string[] GetPlaceholder(string str)
        {
            // Captures the text between ${ and }: "${A} and ${B}" gives ["A", "B"], and a string
            // with no placeholders gives an empty array.
            string pattern = @"\$\{([^}]+)\}";
            MatchCollection matches = Regex.Matches(str, pattern);
            string[] values = new string[matches.Count];
            for (int i = 0; i < matches.Count; i++)
            {
                values[i] = matches[i].Groups[1].Value;
            }
            return values;
        }
    }
    class LanguageBag
    {
        public string LangID { get; set; }
        public string SystemKey { get; set; }

        public string DisplayKey { get; set; }



    }

    class LanguageReplaceBag
    {
        public string PlaceholderKey { get; set; }
        public string Value { get; set; }
    }

}
