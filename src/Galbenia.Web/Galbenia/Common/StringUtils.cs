/*
 * String helpers for an emptiness test, MD5 and FNV-1a hashes as text, pinyin initials based on
 * GB2312, and splitting bounded by UTF-8 byte count. Each method stands alone. Null input gives an
 * empty result, or the hash of the empty string, rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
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
        /// 32 位小写十六进制的 MD5
        /// </summary>
        public static string MD5(string value)
        {
            // HashData returns 16 bytes, which ToHexString turns into 32 uppercase characters
            // before they are lowered.
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value ?? ""));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// 与进程无关的稳定哈希（FNV-1a，十进制文本）
        /// </summary>
        public static string GetHashCode(string value)
        {
            // 2166136261 and 16777619 are the 32-bit FNV offset basis and prime, and uint
            // multiplication wraps modulo 2^32 in the default unchecked context. Each UTF-16 char
            // is hashed whole rather than byte by byte, so non-ASCII text hashes differently from
            // FNV-1a over bytes. Null or empty input returns "2166136261".
            uint hash = 2166136261;
            foreach (char c in value ?? "")
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash.ToString();
        }

        /// <summary>
        /// GB2312 一级汉字区内各拼音首字母开始的区位码，按字母顺序
        /// </summary>
        private static readonly int[] pinyinAreaStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        /// <summary>
        /// 23 letters, one fewer than the start table, so letter i owns the range from entry i up
        /// to entry i + 1, and the last entry only closes the final range.
        /// </summary>
        private const string pinyinLetters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// 拼音码：每个汉字取拼音首字母（GB2312 一级汉字），字母和数字照抄，其他字符略去；toUpper 为 false 时小写
        /// </summary>
        public static string GetPinyinCode(string text, bool toUpper = true)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            // GB2312 is not among the encodings built into .NET Core, so the code-pages provider
            // must be registered before GetEncoding.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            var code = new StringBuilder();
            foreach (char c in text)
            {
                if (c < 128)
                {
                    // ASCII letters and digits are kept and case-folded at the end with the rest;
                    // ASCII spaces and punctuation are dropped.
                    if (char.IsLetterOrDigit(c)) code.Append(c);
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                // Characters that GB2312 cannot encode come back as a single replacement byte and
                // are skipped.
                if (bytes.Length != 2) continue;
                // The two bytes form one big-endian number for the range test. A code below the
                // first start, or at or above the last, matches no letter and adds nothing.
                int area = bytes[0] << 8 | bytes[1];
                for (int i = 0; i < pinyinLetters.Length; i++)
                {
                    if (area >= pinyinAreaStarts[i] && area < pinyinAreaStarts[i + 1])
                    {
                        code.Append(pinyinLetters[i]);
                        break;
                    }
                }
            }
            return toUpper ? code.ToString().ToUpperInvariant() : code.ToString().ToLowerInvariant();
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
                // A high surrogate with a following char is taken as a pair, so a 4-byte UTF-8
                // sequence is never split.
                int length = char.IsHighSurrogate(value[i]) && i + 1 < value.Length ? 2 : 1;
                string text = value.Substring(i, length);
                int bytes = Encoding.UTF8.GetByteCount(text);
                // The part.Length > 0 test puts a character larger than maxBytes in a part of its
                // own instead of leaving it stuck. With maxBytes 3, "a€b" gives "a", "€" (3 bytes)
                // and "b".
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
            // An empty string still yields one empty part.
            if (part.Length > 0 || parts.Count == 0)
            {
                parts.Add(part.ToString());
            }
            return parts.ToArray();
        }
    }
}
