using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Common.Entities;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
   /// <summary>
   /// One line item of a payables-reduction bill, held in PayReduceBillEntity.Details. Each amount
   /// comes in pairs: the plain field is in the bill's original currency and the N-prefixed field
   /// is in the base currency, so change both together. The Ini fields hold the starting write-off
   /// balances next to the current CompleteTotal values. The display row,
   /// AddebtBillDetailOutputEntity, has the same fields plus UserCode. AlertDay is a plain int
   /// here, so an unset value reads as 0, while the display row keeps it nullable. BillDetailState
   /// is the row's state used by save checks.
   /// </summary>
   public class PayReduceBillDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }
        
        /// <summary>
        /// 单据号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 红冲蓝冲(红字 = 1,蓝字 = 0)
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 组合序号
        /// </summary>        
        public int TeamNo { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 付款金额(原币)
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 付款金额(本位币)
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 已核销余额(原币)
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 已核销余额(本位币)
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 初始已核销余额(原币)
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始已核销余额(本位币)
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }


        /// <summary>
        /// 核销合计(原币)
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 核销合计(本位币)
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 提醒天数
        /// </summary>
        public int AlertDay { get; set; }
        /// <summary>
        /// 是否停息
        /// </summary>
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据肢体状态，用于保存校验
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
      
    }
}
