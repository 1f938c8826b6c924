/*
 * Holds an other-in bill as a header plus rows. OtherInBillEntity carries the bill's id, code,
 * type, inbound and outbound locations with their names, the people who made, revised and posted
 * it, its totals, its status flags and its dates. It lists its rows as OtherInBillDetailEntity,
 * along with multi-auxiliary-account entries and user-defined index and detail data. Each detail
 * row repeats BillNumberID and BillType next to its own product, unit, quantity, price, batch and
 * serial fields.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
    public class OtherInBillEntity : IEntity, IModel
    {
        public long BillNumberId { get; set; }

        /// <summary>
        /// Stored as text, unlike CreateDate and the other timestamps, which are DateTime.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int BID { get; set; }

        public int DealBID { get; set; }

        public int EID { get; set; }

        public int KInID { get; set; }

        public string KInFullName { get; set; }

        public int KOutID { get; set; }

        public string KOutFullName { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// CheckTime, PostTime and WriteOffDate are non-nullable DateTime values, so a bill that
        /// was never checked, posted or written off reports DateTime.MinValue unless a value is
        /// assigned.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// Typed as the IfAuditStatus enum here, while OtherInBillOutputEntity exposes IfAudit as
        /// an int.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// The header RedWord is an int, while each detail row's RedWord is a byte.
        /// </summary>
        public int RedWord { get; set; }

        public int OtherInOutType { get; set; }

        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 0 未变；小于0 部分变；大于0 完全改变
        /// </summary>
        public int IsRevisedAfterChecked { get; set; }

        /// <summary>
        /// Defaults to -999 when the caller does not set it; OtherInBillOutputEntity uses the same
        /// default.
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 0 是追加，1是非追加
        /// </summary>
        public int IsAppended { get; set; }

        public DateTime BillTime { get; set; }

        public bool IfCargo { get; set; }

        /// <summary>
        /// 预估价选项
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 多辅助账分录
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Null until assigned, because nothing here creates the list; code reading Details has to
        /// handle null as well as an empty list. The same holds for MultAType and UserDefineDetail.
        /// </summary>
        public List<OtherInBillDetailEntity> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// IsAllModify and IsCoreDataModify are both marked IgnoreColumn and start as false.
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; } = false;

        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; } = false;

        public string FileIDList { get; set; }

    }

    /// <summary>
    /// One row of the bill. PID is a plain int, while KID is int? and may be null.
    /// </summary>
    public class OtherInBillDetailEntity
    {
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public int? KID { get; set; }

        public string KFullName { get; set; }

        /// <summary>
        /// Initialized to string.Empty, so it is not null unless null is assigned; the other
        /// strings on the row start as null.
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        public string Remarks { get; set; }

        public int ID { get; set; }

        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public byte RedWord { get; set; }

        public int SID { get; set; }

        public decimal Qty { get; set; }

        public decimal NMPrice { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public bool IsBaseUnitID { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public int CargoID { get; set; }

        public int ItemID { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public bool IsIni { get; set; }

        public string Serial { get; set; }

        public int IfSerial { get; set; }

        public int SerialLength { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; } 

        public int PBUsercodeID { get; set; }
    }
}
