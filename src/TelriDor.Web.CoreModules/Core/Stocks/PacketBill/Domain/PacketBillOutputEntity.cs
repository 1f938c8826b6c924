/*
 * Represents a packet bill header as returned to callers. It is marked Serializable and extends
 * StocksModules_IndexBaseModel. It mirrors PacketBillEntity's warehouse, audit, total and fee
 * fields, and adds PosterName, WriteOffName, WithFile and ShareFee. Outbound and inbound product
 * lines are held in DetailsOut and DetailsIn, both empty lists of PacketBillOutputDetailEntity
 * when the object is built.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.StocksModules;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    [Serializable]
    public class PacketBillOutputEntity : StocksModules_IndexBaseModel, TelriDor.Web.Models.IBillIndexAgreeOn, TelriDor.Web.Models.IBillInKtypeAgreeOn, TelriDor.Web.Models.IBillOutKtypeAgreeOn
    {
        public int KInID { get; set; }

        public string KInFullname { get; set; }

        public int KOutID { get; set; }

        public string KOutFullname { get; set; }

        public int Poster { get; set; }

        public string PosterName { get; set; }

        public int WithFile { get; set; }

        /// <summary>
        /// CheckTime, PostTime and WriteOffDate are non-nullable DateTime values, so an unset one
        /// reads as DateTime.MinValue.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public string RedReason { get; set; }
        public bool Draft { get; set; }

        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public string WriteOffName { get; set; }
        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// ImportType starts at -999, the same as on PacketBillEntity, and PacketDiff is set to 0
        /// explicitly.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int PacketDiff { get; set; } = 0;

        public decimal? TotalFee { get; set; }

        public decimal? FeeTotalInMoney { get; set; }
        /// <summary>
        /// ShareFee exists on this header but not on PacketBillEntity, which keeps ShareFee only on
        /// its detail rows.
        /// </summary>
        public decimal? ShareFee { get; set; }
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }

        #region 出去商品明细

        /// <summary>
        /// DetailsOut and DetailsIn are public fields, not properties, and use the output detail
        /// type instead of PacketBillDetailEntity.
        /// </summary>
        public List<PacketBillOutputDetailEntity> DetailsOut = new List<PacketBillOutputDetailEntity>();
        #endregion

        #region 进来商品明细
        public List<PacketBillOutputDetailEntity> DetailsIn = new List<PacketBillOutputDetailEntity>();
        #endregion
    }
}
