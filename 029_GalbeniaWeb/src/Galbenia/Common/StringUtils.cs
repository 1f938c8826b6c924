using System.Collections.Generic;
using System.Text;

namespace Galbenia.Common
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class StringUtils
    {
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 按 UTF-8 字节数切分，每段不超过 maxBytes 字节，不切开一个字符；null 得到空数组
        /// </summary>
        public static string[] SplitByByte(string value, int maxBytes)
        {
            var parts = new List<string>();
            if (value == null) return parts.ToArray();
            var part = new StringBuilder();
            int partBytes = 0;
            for (int i = 0; i < value.Length; i++)
            {
                int length = char.IsHighSurrogate(value[i]) && i + 1 < value.Length ? 2 : 1;
                string text = value.Substring(i, length);
                int bytes = Encoding.UTF8.GetByteCount(text);
                if (partBytes + bytes > maxBytes && part.Length > 0)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                    partBytes = 0;
                }
                part.Append(text);
                partBytes += bytes;
                i += length - 1;
            }
            if (part.Length > 0 || parts.Count == 0)
            {
                parts.Add(part.ToString());
            }
            return parts.ToArray();
        }
    }
}
