/*
 * Holds filter text and a parent key for a currency selector and derives the query mode from the
 * filter.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 币别参数
    /// </summary>
    [Serializable]
    public class CurrencySelectorPageParam : PageBaseParams
    {
        public CurrencySelectorPageParam()
        {
        }

        /// <summary>
        ///  过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        ///  主键
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Gives FullNameOrUserCode when Filter passes IsNotNullOrEmpty, else an empty
                // string; the constructor sets nothing, so Filter starts null.
                return Filter.IsNotNullOrEmpty()
                     ? "FullNameOrUserCode"
                     : string.Empty;
            }
        }
    }
}
