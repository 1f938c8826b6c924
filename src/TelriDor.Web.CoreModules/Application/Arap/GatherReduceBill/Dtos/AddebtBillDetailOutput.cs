using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos
{
    /// <summary>
    /// 摘要:表体详细信息
    /// </summary>
    [CreateMapFrom(typeof(AddebtBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AddebtBillDetailOutput : BillBase_DetailsModel
    {
        /// <summary>
        /// 字段:Remarks NVarChar None 备注 CK
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 字段:BID Int None 往来单位编码 CK
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 字段:RedWord Int None 是否红单 NOT NULL
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 字段:TeamNo Int None 组号 保存原单据之间的关系 NOT NULL
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 字段:SID Int None 分支机构 NOT NULL
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 字段:Total Decimal None 金额 CK NOT NULL
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 字段:Ntotal Decimal None 原币金额 CK NOT NULL
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 字段:CompleteTotal Decimal None 已结算金额 CK 非空时默认为0
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 字段:NcompleteTotal Decimal None 已结算原币金额 CK 非空时默认为0
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 字段:IniCompleteTotal Decimal None 期初金额 CK 非空时默认为0
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 字段:IniNcompleteTotal Decimal None 期初币金额 CK 非空时默认为0
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 字段:ChargeOffTotal Decimal None 冲销金额 CK 非空时默认为0
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:NchargeOffTotal Decimal None 原币冲销金额 CK 非空时默认为0
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 字段:AlertDay Int None 收款期限
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 字段:IfStopMoney Bit None 影响往来额度 CT NOT NULL
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 字段:Draft Bit None 是否草稿 NOT NULL
        /// </summary>
        public bool Draft { get; set; }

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
