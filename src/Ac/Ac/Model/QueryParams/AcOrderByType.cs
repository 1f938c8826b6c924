/*
 * Declares a serializable sort order: ascending or descending.
 */
using System;

namespace Ac.Model.QueryParams
{
    /// <summary>
    /// 排列顺序
    /// </summary>
    [Serializable]
    public enum AcOrderByType
    {
        /// <summary>
        /// No explicit values, so Asc is 0 (the default) and Desc is 1.
        /// </summary>
        Asc,
        Desc
    }
}
