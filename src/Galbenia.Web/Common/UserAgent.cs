/*
 * Turns a User-Agent header into a short label: browser and version, then OS and, for IE, the .NET
 * version, joined by "|". ParseBrowser picks the browser by the first matching marker in a fixed
 * order (IE, Firefox, Opera, WebKit), then calls the IE or generic OS parser; agents with no
 * browser marker are checked against crawler names. The paired arrays are matched by index, so
 * each name list must stay aligned with its marker list. Unrecognized agents come back unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Common
{
    public static class UserAgent
    {
        /// <summary>
        /// Crawler markers; the entry at the same index in Spiders names the result, and the first
        /// match in array order wins.
        /// </summary>
        static readonly string[] SpiderStrs = new string[]{
            "Baiduspider",
            "Googlebot",
            "Yahoo! Slurp",
            "msnbot",
            "YoudaoBot",
            "szstar_web_crawler",
        };

        static readonly string[] Spiders = new string[]{
            "Baidu",
            "Google",
            "Yahoo",
            "Msn",
            "Youdao",
            "Szstar",
        };

        /// <summary>
        /// Tokens replaced by the short name at the same index in OSs.
        /// </summary>
        static readonly string[] OSStrs = new string[]{
            "Windows 98",
            "Windows NT 4.0",
            "Windows NT 5.0",
            "Windows NT 5.1",
            "Windows NT 5.2",
            "Windows NT 6.0",
        };

        static readonly string[] OSs = new string[]{
            "Win98",
            "Win99",
            "Win2000",
            "WinXP",
            "Win2003",
            "Vista",
        };

        /// <summary>
        /// Debug check: reads a text file of alternating lines (agent, expected label), asserts the
        /// count is positive and even, and prints each agent whose parsed label differs; a message
        /// is printed only when all pairs match.
        /// </summary>
        public static void Test()
        {
            const string userAgents = @"E:\trd\galbenia2\Galbenia.NET\src\Galbenia.Web.Extensions\Common\UserAgent.txt";
            string str = File.ReadAllText(userAgents);
            string[] items = str.Split('\n');
            int i;
            for (i = 0; i < items.Length; i++)
            {
                items[i] = items[i].Trim('\r',' ');
                Debug.Assert(items[i].Length > 0);
            }
            Debug.Assert(items.Length > 0 && items.Length % 2 == 0);

            int failCount = 0;
            for (i = 0; i < items.Length / 2; i++) 
            {
                string src = items[i * 2];
                string dest = items[i * 2 + 1];
                string s = ParseBrowser(src);
                if (dest != s) 
                {
                    Console.WriteLine(src);
                    Console.WriteLine("  " + s);
                    failCount++;
                }
            }
            if (failCount == 0) 
            {
                Console.WriteLine("完全匹配");
            }
        }

        /// <summary>
        /// Example: "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 2.0.50727)" gives
        /// IE, version 7.0, OS WinXP and .NET2.0, so the result is "IE7.0|WinXP|.NET2.0". Null or
        /// empty input returns null.
        /// </summary>
        public static string ParseBrowser(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent)) return null;

            string browser = null;
            string version = null;
            string os = null;
            string dotnet = null;

            bool ie = userAgent.Contains(" MSIE ");
            // Trident without an MSIE token takes its version from "rv:" instead.
            if (ie || userAgent.Contains("Trident/"))
            {
                browser = "IE";
                version = GetVersion(userAgent, ie ? @"MSIE\s(\d+\.\d+)" : @"rv:(\d+\.\d+)");
                os = ParseIEOS(userAgent);
                dotnet = ParseDotNet(userAgent);
            }
            else if (userAgent.IndexOf(" Firefox/") > -1)
            {
                browser = "Firefox";
                version = GetVersion(userAgent, @"\sFirefox\/(\d+\.\d+)");
                os = ParseOtherOS(userAgent);
            }
            else if (userAgent.IndexOf("Opera/") > -1)
            {
                browser = "Opera";
                version = GetVersion(userAgent, @"Opera\/(\d+\.\d+)");
                os = ParseOtherOS(userAgent);
            }
            else if (userAgent.IndexOf(" AppleWebKit/") > -1)
            {
                // Any agent containing " AppleWebKit/" lands here and is labelled Safari with the
                // WebKit version, e.g. 534.30.
                browser = "Safari";
                version = GetVersion(userAgent, @"\sAppleWebKit\/(\d+(\.\d+)?)");
                os = ParseOtherOS(userAgent);
            }
            else
            {
                // A null result here makes the method return the input unchanged.
                browser = DetectSpider(userAgent);
            }

            if (browser != null)
            {
                string s = browser;
                if (version != null)
                {
                    s += version;
                }
                if (os != null)
                {
                    s = s + "|" + os;
                }
                if (dotnet != null)
                {
                    s = s + "|" + dotnet;
                }
                return s;
            }
            else
                return userAgent;
        }

        private static string DetectSpider(string userAgent)
        {
            for (int i = 0; i < SpiderStrs.Length; i++)
            {
                if (userAgent.IndexOf(SpiderStrs[i]) > -1)
                {
                    return "Spider_" + Spiders[i];
                }
            }
            return null;
        }

        private static string Replace(string str, string[] from, string[] to)
        {
            for (int i = 0; i < from.Length; i++)
            {
                str = str.Replace(from[i], to[i]);
            }
            return str;
        }

        private static string ReplaceOS(string os)
        {
            return Replace(os, OSStrs, OSs);
        }

        /// <summary>
        /// Takes the text from the first "Win" up to ".NET" (or the first ")" when there is no
        /// ".NET"), trims spaces and semicolons, maps known tokens and cuts at the next ";". A span
        /// under three characters returns a marker with the raw agent; no "Win" gives null.
        /// </summary>
        private static string ParseIEOS(string userAgent)
        {
            int index = userAgent.IndexOf("Win");
            int end = userAgent.IndexOf(".NET");
            if (end < 0)
            {
                end = userAgent.IndexOf(')');
            }

            if (index >= 0 && end > 0)
            {
                if (end - index < 3)
                    return string.Format("无法识别|{0}", userAgent);

                string s = userAgent.Substring(index, end - index).Trim(' ', ';');
                s = ReplaceOS(s);
                int i = s.IndexOf(';');
                if (i > 0)
                {
                    s = s.Substring(0, i);
                }
                return s;
            }
            else
                return null;
        }

        /// <summary>
        /// Takes the text inside the first parentheses; when it holds "Windows NT", only that part
        /// up to the next ";" is kept and mapped, so the sample below gives WinXP. Without
        /// parentheses the whole agent is returned.
        /// </summary>
        private static string ParseOtherOS(string userAgent)
        {
            int index = userAgent.IndexOf("(");
            int end = userAgent.IndexOf(")");

            if (index >= 0 && end > 0)
            {
                if (end - index < 2)
                    return string.Format("无法识别|{0}", userAgent);

                string s = userAgent.Substring(index + 1, end - index - 1).Trim();

                // Mozilla/5.0 (Windows; U; Windows NT 5.1; zh-CN; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13 ( .NET CLR 3.5.30729)
                index = s.IndexOf("Windows NT");
                if (index >= 0)
                {
                    end = s.IndexOf(';', index);
                    if (end <= 0)
                    {
                        end = s.Length;
                    }
                    s = s.Substring(index, end - index).Trim();
                    s = ReplaceOS(s);
                }

                return s;
            }
            else
            {
                return userAgent;
            }
        }

        /// <summary>
        /// Gives an empty string, not null, when the pattern does not match, so the label then
        /// carries no version.
        /// </summary>
        private static string GetVersion(string userAgent, string regex)
        {
            return Regex.Match(userAgent, regex).Groups[1].Value;
        }

        /// <summary>
        /// 返回最大.NET框架版本
        /// </summary>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        private static string ParseDotNet(string userAgent)
        {
            int index = 0;
            decimal defaultValue = 0.0M;
            // Visits every ".NET CLR " token and keeps the highest parsed value, so "2.0.50727"
            // and "3.5.30729" give .NET3.5; no token or no parsable value returns null.
            while (true)
            {
                int i = userAgent.IndexOf(".NET CLR ", index);
                if (i < 0)
                    break;

                // Reads three characters after each token, so "2.0.50727" gives 2.0; fewer are
                // read if the string ends sooner.
                int start = i + ".NET CLR ".Length;
                string s = userAgent.Substring(start, Math.Min(3, userAgent.Length - start));
                decimal d;
                if (decimal.TryParse(s, out d))
                {
                    defaultValue = Math.Max(defaultValue, d);
                }

                index = start + s.Length;
            }
            return defaultValue >  0 ? ".NET" + defaultValue : null;
        }
    }
}
