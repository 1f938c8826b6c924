using AutoMapper;
using CommonDomain = TelriDor.Web.CoreModules.Core.Common.Domain;
using CommonValidation = TelriDor.Web.CoreModules.Core.Common.Validation;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    /// <summary>
    /// BuyExpenseDistributionBill的页面输出的实体
    /// Buy:购货
    /// Distribution:分摊
    /// </summary>
    public class BuyExpenseDistributionBillBuyOrDerDetailOutputEntity
    {
        /// <summary>
        /// 行标志（前端用）
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 账本
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// FromBillNumberID, FromBillID and FromBillType together identify the purchase bill this
        /// goods line came from.
        /// </summary>
        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        /// <summary>
        /// Held as an int, unlike BillType on this row, which is the BillType enum.
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 单据详细ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 草稿标记
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// Kept as an int here, while Draft and IsIni are plain bools.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否初始单据
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// Dates are carried as strings in this row layout, not as DateTime.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// BillTotal is the line amount from the source bill; ShareFee above holds the part of the
        /// expense spread onto this line.
        /// </summary>
        public decimal BillTotal { get; set; }
    }
}
