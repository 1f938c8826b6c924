/*
 * Holds fixed version constants and derives the product identity from the "ProductInfo" section of
 * appsettings.json. ProductID loads the "ID" value once under a lock and caches it. ProductTag,
 * ProductTagWithString and ProductTable build on it in that order, e.g. an ID of 6 gives S6, "S6"
 * and "fmd_S6Info". The version tag, its text and the minimum SQL version are fixed values.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Versions
{
    public class TelriDorConditional
    {
        /// <summary>
        /// 当前产品配置版本号
        /// </summary>
        public const string ProductVersion = "7.0.0.0";
        /// <summary>
        /// 发布时间
        /// </summary>
        public const string ReleaseTime = "2024.10.22";

        /// <summary>
        /// Zero means not yet loaded. A loaded ID of 0 or less keeps it at 0, so the next read
        /// loads again.
        /// </summary>
        private static int productID = 0;
        private static object productLock = new object();

        public static int ProductID
        {
            get
            {
                try
                {
                    // Checked outside the lock and again inside it, so only one of several threads
                    // arriving together reads the configuration.
                    if (productID <= 0)
                    {
                        lock (productLock)
                        {
                            if (productID <= 0)
                            {
                                // ProductInfo must be a non-empty JSON object, or an array of
                                // objects, in which case the first one is used. If ProductInfo or
                                // "ID" is absent, or the section is some other shape, the lookup
                                // throws, and the catch below rewraps the error.
                                var productIDObj = JsonConfigManager.AppSettings<Dictionary<string, string>>("ProductInfo")["ID"].ToString();
                                if (string.IsNullOrWhiteSpace(productIDObj)) { throw new NotImplementedException("产品版本异常：缺少产品ID"); }
                                // Text that isn't an integer, such as "x", gives 0.
                                productID = toInt(productIDObj);

                            }
                        }

                    }
                    return productID;
                }
                catch (Exception ex)
                {
                    // Every failure, including the missing-ID case, reaches callers as
                    // NotImplementedException carrying the original message.
                    throw new NotImplementedException($"产品版本异常：{ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns defaultValue for null or for text that int.TryParse rejects, e.g. "12a" gives 0.
        /// </summary>
        private static int toInt(object obj, int defaultValue = 0)
        {
            try
            {
                if (obj == null) { return defaultValue; }
                int num = defaultValue;

                return int.TryParse(obj.ToString(), out num) ? num : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将ProductID字典Tag 
        /// </summary>
        public static ProductTagList ProductTag
        {
            get
            {
                // The ID's digits are matched by value, e.g. 3 gives S3.
                if (Enum.TryParse(ProductID.ToString(), out ProductTagList prodTag)) { return prodTag; }
                throw new NotImplementedException("产品版本异常：缺少Tag");
            }
        }
        public static string ProductTagWithString
        {
            get
            {
                return ProductTag.ToString();
            }
        }

        public static string VersionTagText()
        {
            return "正式版";
        }
        /// <summary>
        /// 产品版本Tag：0 表示 Beta, 1 表示 Release, 2 表示 Made
        /// </summary>
        public static ProductVersionTag VersionTag
        {
            get
            {
                return ProductVersionTag.Release;
            }
        }

        public static string ProductTable
        {
            get
            {
                // For example, tag S9 gives "fmd_S9Info".
                return $"fmd_{ProductTagWithString}Info";
            }
        }

        /// <summary>
        /// 程序拉取sql 最小版本号
        /// </summary>
        public static string MVersion
        {
            get
            {
                return "20250121";
            }
        }
    }
}
