using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// 导入凭证单据明细Dto
    /// </summary>
    [Serializable]
    public class BusinessBillVoucherImportDetailsDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 计数 出库单=-1，领料单=-1，入库单=1，退货单=1
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// 物料编码+名称
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 验收数量
        /// </summary>
        public decimal AcceptanceQty { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣价格
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 是否赠送
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// 加工单价
        /// </summary>
        public decimal ProcessPrice { get; set; }

        /// <summary>
        /// 不含税总额
        /// </summary>
        public decimal ProcessNTaxTotal { get; set; }

        /// <summary>
        /// 加工价格
        /// </summary>
        public decimal ProcessTotal { get; set; }

        /// <summary>
        /// 含税加工单价
        /// </summary>
        public decimal ProcessTaxPrice { get; set; }

        /// <summary>
        /// 加工税额
        /// </summary>
        public decimal ProcessTaxMoney { get; set; }

        /// <summary>
        /// 存货科目编号
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 存货科目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 往来科目
        /// </summary>
        public string BtypeName { get; set; }

        /// <summary>
        /// 结算科目
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 转入科目编号
        /// </summary>
        public string InAccountName { get; set; }

        /// <summary>
        /// 成本科目
        /// </summary>
        public string CostName { get; set; }

        /// <summary>
        /// 收入科目
        /// </summary>
        public string IncomeName { get; set; }

        /// <summary>
        /// 充值科目
        /// </summary>
        public string VipName { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal RechargeTotal { get; set; }

        /// <summary>
        /// 其它科目
        /// </summary>
        public int OtherId { get; set; }

        /// <summary>
        /// 核算组编号
        /// </summary>
        public int HsId { get; set; }

        /// <summary>
        /// 客户判断类型
        /// </summary>
        public string HsName { get; set; }

        /// <summary>
        /// 经办人工资总额
        /// </summary>
        public decimal Jtotal { get; set; }

        /// <summary>
        /// 任务单工资
        /// </summary>
        public decimal Dtotal { get; set; }

        /// <summary>
        /// 辅助工资
        /// </summary>
        public decimal FtTotal { get; set; }

        /// <summary>
        /// 派工工资
        /// </summary>
        public decimal FpTotal { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 计件经办人编号
        /// </summary>
        public int JgId { get; set; }

        /// <summary>
        /// 计件经办人编码+名称
        /// </summary>
        public string JgFullName { get; set; }

        /// <summary>
        /// 费用列表Id
        /// </summary>
        public decimal FyId { get; set; }

        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string FyTypeName { get; set; }

        /// <summary>
        /// 入库单价
        /// </summary>
        public decimal InStockPrice { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
    }
}
