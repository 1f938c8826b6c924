using Ac.Model.Enum;
using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 凭证更多
    /// 全部未审核 查询
    /// 全部已审核未复核 查询
    /// 全部已审核已复核 查询
    /// </summary>
    [Serializable]
    public class VoucherBIllQueryParams
    {
        /// <summary>
        /// 查询的数量
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// 标志
        /// </summary>
        public BillQuery QueryType { get; set; } 
    }
}
