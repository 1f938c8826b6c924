/*
 * Holds one line of a processing-fee reduce bill as plain settable properties with no behaviour;
 * amounts come in plain and N-prefixed pairs.
 */
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    public class ProcessingFeeReduceBillDetailEntity
    {
        #region 字段
        /// <summary>
        /// 用于vo转domain
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Spelled BillNumberID here, while ProcessingFeeReduceBillEntity uses BillNumberId. Any
        /// mapping by property name has to allow for that difference in case.
        /// </summary>
        public long BillNumberID { get; set; }
        public string Remarks { get; set; }
        public int BID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int RedWord { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Not nullable here, so an unset value reads as 0. The output line type
        /// AddebtBillDetailOutputEntity declares it as int? instead.
        /// </summary>
        public int AlertDay { get; set; }
        public bool IfStopMoney { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// 提交审核接口上，单据支持审核反审核，列表界面的引用行数据
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        #endregion
    }
}
