using System;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1458-固定资产-计提折旧Ac_Bill_Asset_Provision_Depreciation_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Provision_Depreciation")]
    public class Ac_Bill_Asset_Provision_Depreciation_Db : BaseDb
    {
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 会计年
        /// </summary>
        public short FYear { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public byte FMonth { get; set; }

        /// <summary>
        /// 固定资产
        /// </summary>
        public long AsId { get; set; }

        /// <summary>
        /// 本期折旧
        /// </summary>
        public decimal DepreciationTotal { get; set; }

        /// <summary>
        /// 作业工作量
        /// </summary>
        public decimal WorkloadTotal { get; set; }

        /// <summary>
        /// 折旧费用来源
        /// </summary>
        public int DepreciationSource { get; set; }

        /// <summary>
        /// 制单人Id
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public DateTime CreateDate { get; set; }
    }
}
