/*
 * Exposes the build's product tag and version tag from TelriDorConditional, fixed release-time and
 * version strings, and boolean checks of the product tag against S1, S3, S6 and S9.
 */
using TelriDor.Versions;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// 版本信息
    /// </summary>
    public static class VersionInfo
    {
        /// <summary>
        /// 产品用户类型
        /// </summary>
        public static ProductTagList ProductTag => TelriDorConditional.ProductTag;

        /// <summary>
        /// 产品版本类型
        /// </summary>
        internal static ProductVersionTag VersionTag => TelriDorConditional.VersionTag;

        /// <summary>
        /// 获取版本发布时间
        /// </summary>
        public static string GetReleaseTime
        {
            get
            {
                // A constant literal that does not change at run time.
                return $"2024.10.22";
            }
        }

        /// <summary>
        /// 获取版本发布名称
        /// </summary>
        public static string GetVersion
        {
            get
            { 
                return $"7.0.0.0";
            }
        }

        /// <summary>返回是否为单机版</summary>
        public static bool IsS1Version()
        {
            // Each check reads TelriDorConditional.ProductTag directly rather than the ProductTag
            // property above; both return the same value.
            return TelriDorConditional.ProductTag == ProductTagList.S1;
        }

        /// <summary>返回是否为订制版</summary>
        public static bool IsS9Version()
        {
            return TelriDorConditional.ProductTag == ProductTagList.S9;
        }

        /// <summary>返回是否为医药版</summary>
        public static bool IsS6Version()
        {
            return TelriDorConditional.ProductTag == ProductTagList.S6;
        }

        /// <summary>返回是否为互联版</summary>
        public static bool IsS3Version()
        {
            return TelriDorConditional.ProductTag == ProductTagList.S3;
        }

        /// <summary>返回是否为单机版或互联版</summary>
        public static bool IsS1OrS3Version()
        {
            return TelriDorConditional.ProductTag == ProductTagList.S3 || TelriDorConditional.ProductTag == ProductTagList.S1;
        }

        /// <summary>返回是否不为单机版</summary>
        public static bool NotIsS1()
        {
            // Each Not method negates the checks above, so NotIsS1 is true for S3, S6, S9 and any
            // other tag.
            return !IsS1Version();

        }

        /// <summary>返回是否不为互联版</summary>
        public static bool NotIsS3()
        {
            return !IsS3Version();
        }

        /// <summary>返回是否不为单机版和互联版</summary>
        public static bool NotIsS3AndS1()
        {
            // True only when the tag is neither S3 nor S1, which is the same as
            // !IsS1OrS3Version().
            return !IsS3Version() && !IsS1Version();
        }
    }
}
