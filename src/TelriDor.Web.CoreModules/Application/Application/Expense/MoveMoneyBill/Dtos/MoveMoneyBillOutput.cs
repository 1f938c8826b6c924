/*
 * Shapes a saved money-transfer bill for return to the client. MoveMoneyBillOutput holds the
 * header and its Details list holds the rows. The outdetails list holds the transfer-out rows,
 * typed as MoveMoneyOutBillDetailOutputEntity. CreateMapFrom names MoveMoneyBillOutputEntity as
 * the source type for the header. Most ids, flags, dates and amounts that are nullable on the
 * input are non-nullable here, so an unassigned value reads as 0, false or DateTime.MinValue
 * instead of null.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(MoveMoneyBillOutputEntity))]
    public class MoveMoneyBillOutput : BillBase_IndexModel
    {
        public int WithFile { get; set; }
        #region 基本属性
        public int BID { get; set; }
        public string BFullName { get; set; }
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// AlertDay stays nullable here and has no initializer, so a new output starts at null,
        /// while the input starts it at 9999.
        /// </summary>
        public int? AlertDay { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// These times are non-nullable, so a bill that was never checked or posted shows
        /// DateTime.MinValue unless a value is assigned.
        /// </summary>
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        /// <summary>
        ///单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///单据总金额原币
        /// </summary>
        public decimal NTotalMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        /// <summary>
        ///单据总金额原币
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        ///优惠前金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        ///优惠前金额原币
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        ///优惠折扣
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        ///优惠折扣原币
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// Charge-off ids and amounts default to 0 here, where the input keeps them nullable.
        /// </summary>
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        ///统购统销期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        ///备注
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        ///草稿单据标记
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        ///1是0否
        /// </summary>
        public int IfStopMoney { get; set; }
        /// <summary>
        /// 1已审核0未审核2信息不完整
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 0无 1被红冲，2 红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 1是0否
        /// </summary>
        public int IfYearBill { get; set; }
        /// <summary>
        /// 完结日
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结案状态
        /// </summary>
        public int SettleState { get; set; }

        public int Atid { get; set; }
        /// <summary>
        /// 该往来账的期初ID，如果b.IsIni=false，该值等于BillNumberId
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        ///核销标记，0未核销，1全核销，2部分核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        ///核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        ///是否对账
        /// </summary>
        public int IsCheckAccount { get; set; }

        /// <summary>
        ///是否已对账标记,与对账单据的SerialKey对应相等
        /// </summary>
        public int Reconciliation { get; set; }
        public int FeeAid { get; set; }
        public string FeeAfullname { get; set; }
        /// <summary>
        /// Starts at -999, the same value that ImportType on the input starts with.
        /// </summary>
        public int ImportType { get; set; } = -999;
        #endregion
        /// <summary>
        /// Details is a public field that starts as an empty list, so it is non-null on a new
        /// instance; outdetails is a property with no initializer and stays null until it is
        /// assigned.
        /// </summary>
        public List<MoveMoneyBillDetailOutput> Details = new List<MoveMoneyBillDetailOutput>();
        //转出账户明细
        public List<MoveMoneyOutBillDetailOutputEntity> outdetails { get; set; }

    }
}
