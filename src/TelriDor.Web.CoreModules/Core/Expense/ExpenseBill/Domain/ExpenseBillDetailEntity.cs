/*
 * Describes one detail row of an expense bill. The row is tied to its bill through BillNumberID
 * and BillType, and it carries an amount pair (Total and NTotal), a row order, draft and red-word
 * flags, and a share fee.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    public class ExpenseBillDetailEntity
    {
        #region Dto

        public int __RowIndex { get; set; }

        #endregion


        #region 英文属性

        /// <summary>
        /// 单据唯一ID标识单号
        /// </summary>
        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public int AID { get; set; }

        /// <summary>
        /// These names are lower-case, unlike UserCode and FullName on
        /// ExpenseBillDetailOutputEntity, so any mapping between the two types has to allow for the
        /// case difference.
        /// </summary>
        public string usercode { get; set; }

        public string fullname { get; set; }

        public decimal Total { get; set; }

        public string Remarks { get; set; }

        public string TeamNo { get; set; }

        public int ID { get; set; }

        public int SID { get; set; }

        public decimal NTotal { get; set; }

        public int DID { get; set; }

        public int EID { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public bool IsIni { get; set; }

        public int RedWord { get; set; }

        public decimal ShareFee { get; set; }

        #endregion

    }
}
