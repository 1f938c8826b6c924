/*
 * Holds one output detail row of a sale expense distribution. Each row carries the source bill's
 * ID, type, code and date, the fee and quantity shared to the item in ID, and the display order
 * plus the draft, sign and opening flags. The class only holds data and has no behaviour of its
 * own.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain
{
   //out detail
    public class SaleExpenseDistributionBillBuyOrDerDetailOutputEntity
    {
        //行索引
        public int __RowIndex { get; set; }

        //原始单据唯一ID
        public long BillNumberID { get; set; }

        //原始单据类型
        public Models.BillType BillType { get; set; }

        //FromBillNumberID 
        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        /// <summary>
        /// Stored as a plain int, unlike BillType above, which uses the Models.BillType enum.
        /// </summary>
        public int FromBillType { get; set; }

        //分摊商品
        public int ID {get;set;}

        //分摊金额
        public decimal ShareFee {get;set;}

        //分摊数量
        public decimal Qty {get;set;}

        //摘要
        public string Remarks {get;set;}

        //顺序
        public int ShowOrder {get;set;}

        //是否草稿
        public bool Draft {get;set;}

        //负数标志
        public int RedWord {get;set;}

        //是否期初
        public bool IsIni {get;set;}

        //BillDate
        public string BillDate {get;set;}

        //BillCode
        public string BillCode {get;set;}

        //PID
        public int PID {get;set;}

        //Costing Method
        public int CostingMethod {get;set;}

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// BillTotal sits beside ShareFee, and nothing in this class derives one from the other.
        /// </summary>
        public decimal BillTotal { get; set; }
    }
   
}
