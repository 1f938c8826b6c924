using System;

namespace TelriDor.Versions
{
    /// <summary>
    /// Declaration order fixes the values: Beta 0, Release 1, Made 2.
    /// </summary>
    [Serializable]
    public enum ProductVersionTag
    {
        /// <summary>
        /// 体验版
        /// </summary>
        Beta,
        /// <summary>
        /// 正式版
        /// </summary>
        Release,
        /// <summary>
        /// 定制版
        /// </summary>
        Made
    }
}
