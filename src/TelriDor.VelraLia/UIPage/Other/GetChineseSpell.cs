/*
 * Offers one static helper that hands text to StringUtils.GetPinyinCode, replacing null with an
 * empty string first.
 */
using Galbenia.Common;

namespace TelriDor.VelraLia.UIPage.Other
{
    /// <summary>
    /// 汉字拼音首字母
    /// </summary>
    public class GetChineseSpell
    {
        /// <summary>
        /// 每个汉字取拼音首字母(大写)，字母和数字照抄
        /// </summary>
        public static string GetFirst(string text)
        {
            return StringUtils.GetPinyinCode(text ?? string.Empty);
        }
    }
}
