/*
 * Carries a packet bill's header for the core stocks module: bill number, code and date, the in
 * and out warehouses, people, totals and status flags. The header and both warehouse sides are
 * exposed through IBillIndexAgreeOn, IBillInKtypeAgreeOn and IBillOutKtypeAgreeOn. The rows sit in
 * DetailsOut and DetailsIn as PacketBillDetailEntity items.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    public class PacketBillEntity : IBillIndexAgreeOn, IBillInKtypeAgreeOn, IBillOutKtypeAgreeOn
    {
        public long BillNumberID { set; get; }
        public int Reviser { set; get; }
        public string ReviserName { set; get; }
        public long KInID { set; get; }
        public string KInFullname { set; get; }
        /// <summary>
        /// BillDate is text, while CreateDate and the other timestamps below are DateTime values.
        /// </summary>
        public string BillDate { set; get; }
        public string BillCode { set; get; }

        public BillType BillType { set; get; }

        public int EID { set; get; }
        public string EFullname { set; get; }
        public long KOutID { set; get; }
        public string KOutFullname { set; get; }
        public int DID { set; get; }
        public int SID { set; get; }
        public int Maker { set; get; }
        public string MakerName { set; get; }
        public int Poster { set; get; }
        public DateTime CreateDate { set; get; }
        public DateTime LastUpdateTime { set; get; }
        public DateTime CheckTime { set; get; }
        public DateTime PostTime { set; get; }
        public decimal TotalMoney { set; get; }
        public decimal TotalQty { set; get; }
        public int Period { set; get; }
        public string Explain { set; get; }
        public string Comment { set; get; }
        public string RedReason { set; get; }
        public bool Draft { set; get; }
        public IfAuditStatus IfAudit { set; get; }
        public int RedWord { set; get; }

        public int ATID { set; get; }

        public int WriteOff { set; get; }

        public DateTime WriteOffDate { set; get; }

        public int ModifyAuditBill { set; get; }

        public UserDefineBillIndexEntity UserDefineIndex { set; get; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { set; get; }

        /// <summary>
        /// Both detail lists are public fields that start as empty lists, so a new entity can be
        /// iterated at once; a caller can still replace them, including with null.
        /// </summary>
        public List<PacketBillDetailEntity> DetailsOut = new List<PacketBillDetailEntity>();

        public List<PacketBillDetailEntity> DetailsIn = new List<PacketBillDetailEntity>();

        /// <summary>
        /// 是否跳过库存判断
        /// </summary>
        public bool SkipVirtualStock { set; get; }

        /// <summary>
        /// ImportType starts at -999 rather than 0, so an entity never given an import type can be
        /// told apart from one set to 0.
        /// </summary>
        public int ImportType { set; get; } = -999;

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { set; get; }

        public string FileIDList { get; set; }

        /// <summary>
        /// 形态可调整差量
        /// </summary>
        public int PacketDiff { set; get; }
    }
}
