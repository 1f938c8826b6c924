/*
 * Reads the product ID from the ProductInfo JSON settings section and derives the product tier,
 * display tag and tenant table name from it; the release or beta stage comes from resources.
 * ProductID is read from configuration again on each access. ProductTag, ProductTableName and the
 * IsS checks all build on it, so a missing or malformed setting surfaces from any of them as
 * NotImplementedException. VersionTagText pairs a stage with its display text, and IProductVersion
 * declares what a version provider exposes.
 */
using System;
using Galbenia.Web.Configuration.JSON;
using TelriDor.Properties;

namespace TelriDor
{
    internal static class TelriDorConditional
    {
        public const string ProductVersion = "6.2.0.0";
        public const string ReleaseTime = "2022.12.12";

        /// <summary>
        /// 产品版本分类
        /// </summary>
        public static ProductTagList ProductTag
        {
            get
            {
                // The ID's digits map by value, so 9 gives S9; an undefined number such as 5 still
                // parses, giving an unnamed value that matches no IsS check.
                var tryParseResult =
                    Enum.TryParse<ProductTagList>(ProductID.ToString(), out ProductTagList productTag);
                if (tryParseResult) return productTag;
                else throw new NotImplementedException("产品版本异常：缺少Tag");
            }
        }

        public static string ProductTagWithString
        {
            get
            {
                // Only IDs 1 and 3 have a display tag here; 6 and 9, though valid tiers, throw.
                if (ProductID == 1) return Resources.S1_ProductTag;
                else if (ProductID == 3) return Resources.S3_ProductTag;
                else throw new NotImplementedException("产品版本异常：缺少Tag");
            }
        }

        /// <summary>
        /// 产品唯一ID
        /// </summary>
        public static int ProductID
        {
            get
            {
                try
                {
                    // A missing section or ID key throws, and the catch below rewraps that failure
                    // and the blank-ID one, keeping the inner message.
                    var productID = JsonConfigManager.AppSettings<System.Collections.Generic.Dictionary<string, string>>("ProductInfo")["ID"].ToString();
                    if (string.IsNullOrWhiteSpace(productID)) throw new NotImplementedException("产品版本异常：缺少产品ID");
                    return productID.ParseToInt(0);
                }
                catch (Exception e)
                {
                    throw new NotImplementedException($"产品版本异常：{e.Message}");
                }
            }
        }

        //根据产品ID返回租户表名
        public static string ProductTableName {
            get{ 
                // ProductTag is evaluated again for the second comparison, so configuration may be
                // read twice per call.
                if (ProductTag == ProductTagList.S1)
                {
                    return Resources.S1_TableName;
                }
                else if (ProductTag == ProductTagList.S3)
                {
                    return Resources.S3_TableName;
                }
                else
                {
                    throw new NotImplementedException("产品版本异常：缺少产品信息");
                }
            }
        }

        /// <summary>
        /// 产品版本信息标记
        /// </summary>
        public static ProductVersionTag VersionTag
        {
            get
            {
                // Any resource value other than exactly "Release" yields Beta, so Made is never
                // returned.
                if (Resources.VersionTag_Release == "Release")
                    return ProductVersionTag.Release;
                else
                    return ProductVersionTag.Beta;
            }
        }

        public static string VersionTagText()
        {
            if (VersionTag == ProductVersionTag.Release) return "正式版";
            else return "内测版";
        }

        /// <summary>
        /// Each check reads configuration anew and passes on any ProductID exception.
        /// </summary>
        public static bool IsS1() => ProductTag == ProductTagList.S1;
        public static bool IsS3() => ProductTag == ProductTagList.S3;
        public static bool IsS6() => ProductTag == ProductTagList.S6;
        public static bool IsS9() => ProductTag == ProductTagList.S9;
    }

    [Serializable]
    public class VersionTagText
    {
        public VersionTagText(ProductVersionTag tag, string text)
        {
            Tag = tag;
            Text = text;
        }

        public ProductVersionTag Tag { get; private set; }

        public string Text { get; private set; }
    }

    public interface IProductVersion
    {
        string Version();

        string ReleaseTime { get; }

        VersionTagText VersionText();

        int ProductID { get; }

        /// <summary>
        /// 判断产品
        /// </summary>
        /// <param name="tenantID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        int ProdcutClassify(int tenantID, long companyID);

    }
}
