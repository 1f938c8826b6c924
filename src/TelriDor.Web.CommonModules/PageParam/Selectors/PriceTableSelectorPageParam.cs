/*
 * Holds the filters of a price-table selector and derives a query mode from them.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 价格表选择参数
    /// </summary>
    [Serializable]
    public class PriceTableSelectorPageParam : PageBaseParams
    {
        /// <summary>
        ///  价格表选择参数
        /// </summary>
        public PriceTableSelectorPageParam()
        {
            
        }

        /// <summary>
        /// The four string filters start null and filterCurrency starts at 0, since the constructor
        /// sets nothing.
        /// </summary>
        public string filterUserName { get; set; }
        
        public string filterFullName { get; set; }
        
        public int filterCurrency { get; set; }
        
        public string filterExplain { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string filterComment { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Returns mohu only when all four string filters pass IsNotNullOrEmpty; the
                // currency term never blocks it, because an int always formats to at least one
                // digit. For example, with filterComment empty the result is an empty string
                // whatever the others hold.
                return filterUserName.IsNotNullOrEmpty() && filterFullName.IsNotNullOrEmpty()
                                                         && filterCurrency.ToString().IsNotNullOrEmpty()
                                                         && filterExplain.IsNotNullOrEmpty()
                                                         && filterComment.IsNotNullOrEmpty()
                    ? "mohu"
                    : string.Empty;
            }
        }
    }
}
