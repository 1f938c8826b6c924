/*
 * Adds a ToLang extension that localizes a text key. It resolves the registered ILocalizetion,
 * then asks GalbeniaWebApp.Lang for a localizer built from that service's factory name and
 * options, and formats the key with the arguments through that localizer. If either the service or
 * the localizer is missing, it formats the key itself.
 */
using System.Collections.Concurrent;

namespace Galbenia.Web.Localization
{
    public static class LocalizetionExtensions
    {
        public static string ToLang(this string str, params object[] strFormat)
        {
            //获取默认实现的名字
            ILocalizetion localizetion = App.GetServiceDefault<ILocalizetion>("");
            if (localizetion == null)
            {
                return str.ToFormat(strFormat);
            }
            //本地话
            IStringLocalizer stringLocalizer = GalbeniaWebApp.Lang(localizetion.LocalizerFactoryName, localizetion.Options);
            if (stringLocalizer == null)
            {
                return str.ToFormat(strFormat);
            }
            // The localizer's indexer applies the arguments, so they are not formatted a second
            // time here.
            return stringLocalizer[str, strFormat].ToString();
        }
        private static string ToFormat(this string str, params object[] strFormat)
        {
            // Null, empty or whitespace text is returned as is, so string.Format never receives a
            // null format; other text with braces that don't match the arguments makes
            // string.Format throw.
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            return string.Format(str, strFormat);
        }
    }
}
