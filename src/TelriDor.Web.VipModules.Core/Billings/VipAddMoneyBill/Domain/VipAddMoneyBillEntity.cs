/*
 * Holds the header data of a single member top-up bill: bill identity, linked ids with their
 * display names, money totals, audit and settlement state, and optional multi-account lines.
 * Nothing in it computes or checks values, so every rule about these fields lives in the code that
 * fills or validates them.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain
{
    public class VipAddMoneyBillEntity
    {
        public long BillNumberId { get; set; }

        /// <summary>
        /// The bill date is kept as a string, while BillTime holds the business time as a DateTime.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// This is a different property from the capitalised member ids used elsewhere. C# names
        /// are case-sensitive, so the casing must match exactly.
        /// </summary>
        public int vipid { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public bool IfMulAccount { get; set; }

        /// <summary>
        /// No initializer is given, so this stays null until a caller assigns a list.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public int? AlertDay { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public int DealBID { get; set; }

        public string DealFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int Maker { get; set; }

        public string MakerName { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }


        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// These n-prefixed totals are nullable, unlike TotalMoney, TotalInMoney and
        /// PreferenceMoney, so readers must handle null.
        /// </summary>
        public decimal? nTotalMoney { get; set; }

        public decimal? nTotalInMoney { get; set; }

        public decimal? nPreferenceMoney { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// 单据处理方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 单据处理状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 单位类型ID
        /// </summary>
        public int ATID { get; set; }

        public int ARAPACID { get; set; }


        public int WriteOff { get; set; }


        public DateTime WriteOffDate { get; set; }


        public bool IsCheckAccount { get; set; }


        public int Reconciliation { get; set; }


        /// <summary>
        /// The initializer makes this -999 when a caller does not set it, rather than the int
        /// default of 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 单据业务日期（新增：2019年2月11日）
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// The end date is a plain string with no parsing or format check here.
        /// </summary>
        public string enddate { get; set; }

        /// <summary>
        /// 进入会员储值卡充值单据的充值次数
        /// </summary>
        public decimal vipczmoney { get; set; }

        /// <summary>
        /// 进入会员储值卡充值单据的会员充值次数
        /// </summary>
        public decimal vipczhmoney { get; set; }

        /// <summary>
        /// This is a separate property from Explain. Because names are case-sensitive, setting one
        /// leaves the other untouched.
        /// </summary>
        public string explain { get; set; }
    }
}
