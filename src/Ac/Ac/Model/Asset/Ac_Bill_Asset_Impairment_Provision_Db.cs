using System;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1460-固定资产-减值准备Ac_Bill_Asset_Impairment_Provision_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Impairment_Provision")]
    public class Ac_Bill_Asset_Impairment_Provision_Db : BasicsDb
    {
        /// <summary>
        /// 1460-固定资产-减值准备Ac_Bill_Asset_Impairment_Provision_Db
        /// </summary>
        public Ac_Bill_Asset_Impairment_Provision_Db()
        {
            // ModifyDate starts as null so a new provision reads as never edited.
            this.ModifyDate = null;
            // Comment starts empty rather than null, so saving a provision without a note writes
            // an empty string.
            this.Comment = string.Empty;
        }

        /// <summary>
        /// 固定资产
        /// </summary>
        public long AsId { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime ImpairmentDate { get; set; }

        /// <summary>
        /// 经办人编号
        /// </summary>
        public int ImpairmentEid { get; set; }

        /// <summary>
        /// 减值
        /// </summary>
        public decimal ImpairmentTotal { get; set; }

        /// <summary>
        /// 计提固定资产减值准备-计提} 增加他科目
        /// </summary>
        public int ImpairmentOtherAid { get; set; }

        /// <summary>
        /// 减值科目
        /// </summary>
        public int ImpairmentAid { get; set; }

        /// <summary>
        /// 固定资产原值
        /// </summary>
        public decimal OriginalTotal { get; set; }


        /// <summary>
        /// 已计提减值准备
        /// </summary>
        public decimal ImpairedAmount { get; set; }

        /// <summary>
        /// 已计提折旧
        /// </summary>
        public decimal CountDepreciation { get; set; }

        /// <summary>
        /// 净值
        /// </summary>
        public decimal NetValue { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
