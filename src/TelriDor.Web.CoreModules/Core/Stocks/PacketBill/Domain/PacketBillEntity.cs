/*
 * Describes a packet bill header: identity, date, people, totals, audit state and fee data,
 * together with an outbound warehouse (KOutID) and an inbound one (KInID). Product lines are split
 * between DetailsOut and DetailsIn. Both start as empty lists, so rows can be added without a null
 * check. The user-defined and fee lists start null until they are assigned. Two edit-tracking
 * flags carry IgnoreColumn.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;


namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public class PacketBillEntity : TelriDor.IEntity, TelriDor.Web.Models.IBillIndexAgreeOn, TelriDor.Web.Models.IBillInKtypeAgreeOn, TelriDor.Web.Models.IBillOutKtypeAgreeOn
    {
        public PacketBillEntity() { }

        public long BillNumberID { get; set; }

        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        /// <summary>
        /// KInID and KOutID are the header's inbound and outbound warehouses, exposed through
        /// IBillInKtypeAgreeOn and IBillOutKtypeAgreeOn.
        /// </summary>
        public int KInID { get; set; }

        public string KInFullname { get; set; }

        /// <summary>
        /// BillDate is stored as a string, while the creation, update, check, post and write-off
        /// times are DateTime values.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }

        public string EFullname { get; set; }

        public int KOutID { get; set; }

        public string KOutFullname { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public int Maker { get; set; }

        public string MakerName { get; set; }

        public int Poster { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        public int PrePriceNum { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }

        public bool SkipVirtualStock { get; set; }

        public bool IsIni { get; set; }

        public string FileIDList { get; set; }

        /// <summary>
        /// ImportType defaults to -999 instead of 0, so a newly built bill differs from one
        /// explicitly given 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int PacketDiff { get; set; }

        /// <summary>
        /// TotalFee is nullable on the header but a non-null decimal on each detail row.
        /// </summary>
        public decimal? TotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }

        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }
        public bool IsImport { get; set; }

        #region mongo
        /// <summary>
        /// DetailsOut and DetailsIn are public fields, not properties, and each starts as an empty
        /// list of PacketBillDetailEntity.
        /// </summary>
        public List<PacketBillDetailEntity> DetailsOut = new List<PacketBillDetailEntity>();

        public List<PacketBillDetailEntity> DetailsIn = new List<PacketBillDetailEntity>();

        /// <summary>
        /// IsAllModify and IsCoreDataModify default to false and are marked IgnoreColumn, unlike
        /// the other header values.
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; } = false;

        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; } = false;

        #endregion
    }
}
