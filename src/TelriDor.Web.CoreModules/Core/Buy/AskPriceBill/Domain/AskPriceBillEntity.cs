/*
 * Maps the Bill_AskResponsePriceIndex header of an ask-price bill, with BillNumberId as its
 * identity primary key. The header holds keys, a start/end date range, status flags, preference
 * money and bill-level min/max bounds. The detail rows and the user-defined data hang off it as
 * unmapped lists.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    [TableMapper("Bill_AskResponsePriceIndex", "")]
    public class AskPriceBillEntity : IEntity
    {
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public long BillNumberId { get; set; }

        /// <summary>
        /// BillDate is a string here, while BillTime, CreateDate and the range dates are DateTime
        /// values, so callers supply BillDate as text.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// Starts at -999 rather than 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int BID { get; set; }

        public int DealBID { get; set; }

        public int DID { get;set; }

        public int EID { get; set; }

        public int SID { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }
        
        public int ARType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int IfAudit { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        /// <summary>
        /// Non-nullable with no initializer, so CreateDate is DateTime.MinValue until set.
        /// LastUpdateTime and CheckTime, by contrast, may be null.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public DateTime? CheckTime { get; set; }

        public int IsDone { get; set; }

        public int PrePriceNum { get; set; }

        public Decimal Tax { get; set; }

        public Decimal Discount { get; set; }

        public int IsStop { get; set; }

        public DateTime BillTime { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// These bounds are mapped columns. The four discount and total-money bounds below are
        /// IgnoreColumn and exist only on the object.
        /// </summary>
        public decimal? NMaxTotal { get; set; }

        public decimal? NMinTotal { get; set; }

        public decimal? MaxTotal { get; set; }

        public decimal? MinTotal { get; set; }

        public decimal? MinTotalQty { get; set; }

        public decimal? MaxTotalQty { get; set; }

        [IgnoreColumn]
        public decimal? MinDiscountMoney { get; set; }

        [IgnoreColumn]
        public decimal? MaxDiscountMoney { get; set; }

        [IgnoreColumn]
        public decimal? MinTotalMoney { get; set; }

        [IgnoreColumn]
        public decimal? MaxTotalMoney { get; set; }

        /// <summary>
        /// Has no initializer, so Details starts as null and must be assigned before rows are
        /// added. The same holds for the user-defined members below.
        /// </summary>
        [IgnoreColumn]
        public List<AskPriceBillDetailEntity> Details { get; set; }

        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
