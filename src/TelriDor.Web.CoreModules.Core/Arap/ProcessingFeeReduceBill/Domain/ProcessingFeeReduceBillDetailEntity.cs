using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    /// <summary>
    /// One line of a processing-fee reduce bill. Rows are linked to their header through
    /// BillNumberID, and ShowOrder keeps them in the same order as the grid rows on screen.
    /// </summary>
    public class ProcessingFeeReduceBillDetailEntity
    {
        /// <summary>
        /// Grid row index as sent by the client; it is separate from ID and ShowOrder and has no
        /// header counterpart.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// Same value as BillNumberId on the owning ProcessingFeeReduceBillEntity; a row with a
        /// different value belongs to another bill.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 往来
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 往来编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 红冲张数
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 服务团队编号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 明细编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 业务金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本位币 业务金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本位币
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 期初收款
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 本位币
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 代垫业务金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 本位币
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 用于排序 对应界面网格行
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// Non-nullable here, so a missing value arrives as 0, while the output row type uses int?
        /// and can carry null through to display.
        /// </summary>
        public int AlertDay { get; set; }

        /// <summary>
        /// 是否挂起
        /// </summary>
        public bool IfStopMoney { get; set; }


        /// <summary>
        /// 导入记录
        /// 因导入的时候有更新导入日志时用到此字段
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否期初单据
        /// 获取权限信息时，不能明确BillTyp；提供此字段
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 代替传入的BillType字段
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 修改已审核单据
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
