/*
 * Declares the numbered product tiers that configured product IDs are parsed into, each with a
 * description key, and the product build stages: beta, release and a third value.
 */
using System;
namespace TelriDor
{
    /// <summary>
    /// The numeric values are what matters, since the configured product ID's digits are parsed
    /// into these members.
    /// </summary>
    public enum ProductTagList
    {
        [EnumDescription("FMD_S9Info")]
        S9 = 9,

        [EnumDescription("FMD_S6Info")]
        S6 = 6,


        [EnumDescription("FMD_S3Info")]
        S3 = 3,

        [EnumDescription("FMD_S1Info")]
        S1 = 1,

        /// <summary>
        ///error
        /// </summary>
        [EnumDescription("Error")]
        S0 = 0,
    };


    /// <summary>
    /// 产品版本标记
    /// </summary>
    [Serializable]
    public enum ProductVersionTag
    {
        // 内测版
        Beta,

        // 正式版
        Release,

        Made

    }

}
