using System;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    #region 运费分摊单据-费用明细
    /// <summary>
    /// 运费分摊单据实体-费用明细
    /// </summary>
    public class BuyExpenseDistributionBillFeeDetailEntity
    {
        //表头
                #region 表头

        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据单据行号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 单据行号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 费用总计
        /// </summary>
        public decimal? Total { get; set; }


        #endregion
    }

    #endregion

}
