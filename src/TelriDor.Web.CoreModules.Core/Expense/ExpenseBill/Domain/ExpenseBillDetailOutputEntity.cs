using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    /// <summary>
    /// 费用单主表实体明细
    /// </summary>
    public class ExpenseBillDetailOutputEntity : BillBase_DetailsModel
    {
        #region 字段
        /// <summary>
        /// 单据类别
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 明细AID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 费用科目全名对象字符串
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 费用科目代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

       
        /// <summary>
        /// Carried through unchanged; no rule reads it.
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// Display name for SID.
        /// </summary>
        public string SFullName { get; set; }


        /// <summary>
        /// 金额（本位币）
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// Display name for DID.
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// Display name for EID.
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 草稿标志
        /// </summary>
        public bool Draft { get; set; }


        /// <summary>
        /// 原单数据读取红单方式【值(0,1,2 ...)；默认为 0 或者 1 】
        /// </summary>
        public int RedWord { get; set; }

        #endregion
    }
}
