using System;
using System.Collections.Generic;

using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;

using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity
{
    /// <summary>
    /// (自制)专用成本汇总单实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeShareFeeIndex")]
    public class SelfMadeShareFeeIndexEntity : IBillIndexEntity
    {
        /// <summary>
        /// Uses the same -1 default as the detail BillNumberId, so unsaved header and lines match
        /// until a real number is assigned.
        /// </summary>
        public long BillNumberID { get; set; } = -1;

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; } = (int)TelriDor.Web.Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE;

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; } = string.Empty;

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 经办人ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Holds the department ID, the same meaning EID has on the receipt index record.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 数量汇总
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 金额汇总
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 审核标记
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 复核日期
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime? PostTime { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 2, the same business type the detail rows use, so header and lines agree on
        /// a new bill.
        /// </summary>
        public int SID { get; set; } = 2;

        /// <summary>
        /// 业务类型
        /// </summary>
        public int SelfModeType { get; set; }

        /// <summary>
        /// 写入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 制单时间(文本)
        /// </summary>
        public string BillTime { get; set; } = DateTime.Now.FormatCN();

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Accounting period; 0 unless it is set before saving.
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// A new bill is a draft until it is posted; the detail rows use the same default.
        /// </summary>
        public bool Draft { get; set; } = true;

        /// <summary>
        /// Zero on a normal bill.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// The user-defined header, details, cost lines and fee lines are all marked IgnoreColumn,
        /// so they are never written to this table and have to be saved separately.
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// Left null by default, so callers must check for null before iterating.
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 分摊
        /// </summary>
        [IgnoreColumn]
        public List<SelfMadeShareFeeBillEntity> Details { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        [IgnoreColumn]
        public List<SelfMadeFeeBillEntity> FeeDetails { get; set; }
    }
}
