using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// 按单据核销流水记录
    /// </summary>
    public class CompleteTotalByBillEntity
    {
        /// <summary>
        /// 明细行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 商品单据编号
        /// </summary>
        public int GoodsBillNumberID { get; set; }

        /// <summary>
        /// 资金单据编号
        /// </summary>
        public int MoneyBillNumberID { get; set; }

        /// <summary>
        /// 本币核销金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 流水ID标识
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 标记
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 外币核销金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 外币未匹配金额
        /// </summary>
        public decimal NUnCompletetotal { get; set; }

        /// <summary>
        /// 商品单据ID
        /// </summary>
        public int GoodsBillID { get; set; }

        /// <summary>
        /// 红冲标记
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 资金科目ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

    }
}
