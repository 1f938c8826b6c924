using Ac.Model.Enum.Asset;
using System;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 近期收支
    /// </summary>
    [Serializable]
    public class BusinessBillDto
    {
        /// <summary>
        /// 单据编号数组
        /// </summary>
        public long[] Ids { get; set; }

        /// <summary>
        /// 生成类型  默认：采购入库单
        /// </summary>
        public int CreateType { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 经办人Id
        /// </summary>
        public int EId { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int DId { get; set; }
    }
}
