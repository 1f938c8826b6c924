/*
 * Defines the two row shapes returned with a money-transfer bill, both deriving from
 * BillBase_DetailsModel. MoveMoneyBillDetailOutput has MoveMoneyBillDetailOutputEntity named as
 * its CreateMapFrom source. MoveMoneyOutBillDetailOutputEntity is used for transfer-out rows and
 * adds the fee rate, fee amounts and in-money amounts.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos
{
    [CreateMapFrom(true, typeof(MoveMoneyBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class MoveMoneyBillDetailOutput : BillBase_DetailsModel
    {
        /// <summary>
        /// BillType here is the BillType enum, while the transfer-out row type below holds it as a
        /// plain int.
        /// </summary>
        public BillType BillType { get; set; }
        public int AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public string TeamNo { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public decimal NTotal { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// 0无 1被红冲，2 红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 单据是否可以作废
        /// </summary>
        public bool IsSettle { get; set; }
        /// <summary>
        /// 判断手续费是否已分摊
        /// </summary>
        public bool IsShareFee { get; set; }

    }
    [EntityClass(LowerCaseKey = true)]
    public class MoveMoneyOutBillDetailOutputEntity : BillBase_DetailsModel
    {
        /// <summary>
        /// A plain int instead of the BillType enum, so this row type carries the raw numeric
        /// value.
        /// </summary>
        public int BillType { get; set; }
        public int AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        /// <summary>
        /// The fee rate and the fee and in-money amounts appear only on transfer-out rows, matching
        /// the extra fields on the input row type.
        /// </summary>
        public decimal FeeRate { get; set; }
        public decimal FeeTotalInMoney { get; set; }
        public decimal NFeeTotalInMoney { get; set; }

        public string Remarks { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// 0无 1被红冲，2 红字
        /// </summary>
        public int RedWord { get; set; }
    }
}
