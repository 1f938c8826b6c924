using TelriDor.Web.Models;
using TelriDor.Web.Models.Enum;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    /// <summary>
    /// 费用单主表实体明细
    /// </summary>
    public class ExpenseBillDetailEntity
    {
        #region webUI所需要额外的字段
        /// <summary>
        /// Row position supplied by the web grid. The double-underscore name is probably matched
        /// when data is bound, so it should be kept as is.
        /// </summary>
        public int __RowIndex { get; set; }
        #endregion

        #region 字段
        /// <summary>
        /// 单据编号id
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类别
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 明细AID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 费用科目代码
        /// </summary>
        public string usercode { get; set; }

        /// <summary>
        /// 费用科目名
        /// </summary>
        public string fullname { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

       
        /// <summary>
        /// Group number passed through; no validation reads it.
        /// </summary>
        public string TeamNo { get; set; }


        /// <summary>
        /// 表身ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 金额（本位币）
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// ShowOrder
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 期初标志
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 原单数据读取红单方式【值(0,1,2 ...)；默认为 0 或者 1 】
        /// </summary>
        public int RedWord { get; set; }

        #endregion
    }
}
