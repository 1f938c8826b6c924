using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// 按商品核销流水记录
    /// </summary>
    public class CompleteTotalByGoodsEntity
    {
        /// <summary>
        /// 明细行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 流水信息ID标识
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 商品单据编号
        /// </summary>
        public int GoodsBillNumberID { get; set; }

        /// <summary>
        /// 资金单据编号
        /// </summary>
        public int MoneyBillNumberID { get; set; }

        /// <summary>
        /// 与往来对象收支方向(0借方，收款单贷方，1贷方，收款单借方)
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 核销数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 未核销数量
        /// </summary>
        public decimal UnCompleteQTY { get; set; }

        /// <summary>
        /// 标记
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 给商品核销的成本对象方式限制
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 商品单据ID
        /// </summary>
        public int GoodsBillID { get; set; }

        /// <summary>
        /// 本币核销金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 外币核销金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 外币未匹配金额
        /// </summary>
        public decimal NUnCompleteTotal { get; set; }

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
        /// 表名（资金单据表名）
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 未税单价  用于计算该资金单据核销商品的外币未匹配金额
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 资金科目ID
        /// </summary>
        public int CID { get; set; }
    }
}
