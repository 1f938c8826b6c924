/*
 * Serializable input for a batch delete: BillBatchDeleteInfoDto carries a list of
 * BillBatchDeleteInfoDetail rows. Each row identifies one bill by number, type and code, and
 * carries its date, poster, category, red-word flag, party IDs, total, business type and sort
 * index.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// Serializable, so a BillBatchDeleteInfoDto list can be serialized with its rows.
    /// </summary>
    [Serializable]
    public class BillBatchDeleteInfoDetail : IDto
    {
        public Int64 BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public String BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        public Int32 Poster { get; set; }

        public Int32 BillCategory { get; set; }

        public Int32 RedWord { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public Int32? DealBID { get; set; }

        public Int32? BID { get; set; }

        /// <summary>
        /// 经办人ID
        /// </summary>
        public Int32? EID { get; set; }

        public Int32? DID { get; set; }

        public Decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public Int32? ImportType { get; set; }

        /// <summary>
        /// Integer position of this row within the batch.
        /// </summary>
        public Int32 SortIndex { get; set; }

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// PostTime, like BillTime, starts at DateTime.MinValue, so an unset value can be told
        /// apart from a real timestamp.
        /// </summary>
        public DateTime PostTime { get; set; } = DateTime.MinValue;
    }

    /// <summary>
    /// BillInfos has no initializer and is null until assigned.
    /// </summary>
    [Serializable]
    public class BillBatchDeleteInfoDto
    {
        /// <summary>
        /// 单据信息列表集合
        /// </summary>
        public List<BillBatchDeleteInfoDetail> BillInfos { get; set; }
    }
}
