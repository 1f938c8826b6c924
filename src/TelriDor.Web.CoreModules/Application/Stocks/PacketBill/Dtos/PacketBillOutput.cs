/*
 * Holds a packet bill for output. It adds header fields to the shared stocks index base model,
 * together with fee and user-defined fee data and separate outgoing and incoming lists of
 * PacketBillOutputDetail. It is marked Serializable and EntityClass with lowercase keys. It
 * implements the in-warehouse and out-warehouse interfaces next to the bill-index one.
 */
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Bill.StocksModules;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PacketBillOutput : StocksModules_IndexBaseModel, IBillIndexAgreeOn, IBillInKtypeAgreeOn, IBillOutKtypeAgreeOn
    {
        /// <summary>
        /// Unlike the nullable, required IDs on the input, these warehouse IDs are plain ints, so a
        /// missing value reads as 0.
        /// </summary>
        public int KInID { get; set; }

        public string KInFullname { get; set; }

        public int KOutID { get; set; }

        public string KOutFullname { get; set; }

        public int Poster { get; set; }

        public string PosterName { get; set; }

        public int WithFile { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }
        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// This has the same -999 default as the input, so an unset import type stays
        /// distinguishable from 0.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public int IfAudit { get; set; }
        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public string WriteOffName { get; set; }
        public int PrePriceNum { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// The explicit 0 matches the default for an int.
        /// </summary>
        public int PacketDiff { get; set; } = 0;

        public decimal? TotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }

        public decimal? ShareFee { get; set; }



        /// <summary>
        /// These lists have no initializer and stay null until they are filled.
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity> FeeDetails { get; set; }
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }

        /// <summary>
        /// DetailsOut and DetailsIn are public fields rather than properties, and they start as
        /// empty lists, so code that reflects over properties alone will miss them.
        /// </summary>
        public List<PacketBillOutputDetail> DetailsOut = new List<PacketBillOutputDetail>();
        public List<PacketBillOutputDetail> DetailsIn = new List<PacketBillOutputDetail>();
    }
}
