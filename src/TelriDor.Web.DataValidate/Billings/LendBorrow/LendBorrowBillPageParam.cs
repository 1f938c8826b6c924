/*
 * Extends PageBaseParams with bill-page filters: the current and previous bill type as ints,
 * several type ids, a second bill type and bill number as strings, and two bools marking buy and
 * sale bills.
 */
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate.Bases;
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Billings.LendBorrow
{
    [Serializable]
    public class LendBorrowBillPageParam : PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据修改前类型
        /// </summary>
        public int OldBillType { get; set; }
        public string DealBTypeId { get; set; }

        public string STypeId { get; set; }

        /// <summary>
        /// BillType1 is a string and is separate from the int BillType above, and nothing here
        /// derives one from the other.
        /// </summary>
        public string BillType1 { get; set; }

        public string BillNumberId1 { get; set; }

        public string PTypeId { get; set; }

        public string KTypeId { get; set; }

        /// <summary>
        /// 是否采购
        /// </summary>
        public bool IsBuyBill { get; set; }

        /// <summary>
        /// 是否销售
        /// </summary>
        public bool IsSaleBill { get; set; }
    }
}
