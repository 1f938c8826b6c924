using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using System;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos
{
    /// <summary>
    /// 摘要:收付款单入参Dto:对应明细表
    /// </summary>
    [CreateMapTo(typeof(GatherReduceBillDetailEntity))]
    public class GatherReduceBillInputDetail
    {

        /// <summary>
        /// 字段:__RowIndex  表体行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 字段:BillNumberID Int None 系统编码取值 PK NOT NULL CK NOT NULL
        /// </summary>
        public Nullable<long> BillNumberId { get; set; }

        /// <summary>
        /// 字段:Remarks NVarChar None 备注 CK
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 字段:BID Int None 往来单位编码 CK
        /// </summary>
        public Nullable<int> BID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 字段:RedWord Int None 是否红单 NOT NULL
        /// </summary>
        public Nullable<int> RedWord { get; set; }

        /// <summary>
        /// 字段:TeamNo Int None 组号 保存原单据之间的关系 NOT NULL
        /// </summary>
        public Nullable<int> TeamNo { get; set; }

        /// <summary>
        /// 字段:ID Int None 当前单据组号内唯一编码 PK NOT NULL CK NOT NULL
        /// </summary>
        public Nullable<int> ID { get; set; }

        /// <summary>
        /// 字段:SID Int None 分支机构 NOT NULL
        /// </summary>
        public Nullable<int> SID { get; set; }

        /// <summary>
        /// 字段:Total Decimal None 金额 CK NOT NULL
        /// </summary>
        public Nullable<decimal> Total { get; set; }

        /// <summary>
        /// 字段:Ntotal Decimal None 原币金额 CK NOT NULL
        /// </summary>
        public Nullable<decimal> NTotal { get; set; }

        /// <summary>
        /// 字段:CompleteTotal Decimal None 已结算金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> CompleteTotal { get; set; }

        /// <summary>
        /// 字段:NcompleteTotal Decimal None 已结算原币金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> NCompleteTotal { get; set; }

        /// <summary>
        /// 字段:IniCompleteTotal Decimal None 期初金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> IniCompleteTotal { get; set; }

        /// <summary>
        /// 字段:IniNcompleteTotal Decimal None 期初币金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> IniNCompleteTotal { get; set; }

        /// <summary>
        /// 字段:ChargeOffTotal Decimal None 冲销金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> ChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:NchargeOffTotal Decimal None 原币冲销金额 CK 非空时默认为0
        /// </summary>
        public Nullable<decimal> NChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:ShowOrder Int None 排序编号
        /// </summary>
        public Nullable<int> ShowOrder { get; set; }

        /// <summary>
        /// 字段:AlertDay Int None 收款期限
        /// </summary>
        public Nullable<int> AlertDay { get; set; } = 9999;

        /// <summary>
        /// 字段:IfStopMoney Bit None 影响往来额度 CT NOT NULL
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 字段:Draft Bit None 是否草稿 NOT NULL
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 字段:IsIni Bit None 是否期初余额 NOT NULL
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型,避免账户类型对科目的影响
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 标记这张单据是通过“修改审核单据”新增的
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
