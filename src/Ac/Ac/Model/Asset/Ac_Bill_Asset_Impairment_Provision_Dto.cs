using System;
using Ac.Model.Asset;
using Ac.Model.Enum.Asset;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1460-固定资产-减值准备Ac_Bill_Asset_Impairment_Provision_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Impairment_Provision_Dto
    {
        /// <summary>
        /// 编号
        /// </summary>
        public long Id { get; set; }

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
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 经办人全称
        /// </summary>
        public string ImpairmentEFullName { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public string Standards { get; set; }

        /// <summary>
        /// 计提准备科目全称
        /// </summary>
        public string ImpairmentOtherAFullName { get; set; }

        /// <summary>
        /// 科目全称
        /// </summary>
        public string ImpairmentAFullName { get; set; }

        /// <summary>
        /// 凭证Id
        /// </summary>
        public long VoucherId { get; set; }

        /// <summary>
        /// 折旧类型
        /// </summary>
        public DepreciationType AssetDepreciationType { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 0：手动，1：单据生成
        /// </summary>
        public int CreateVoucherType { get; set; }
    }
}
