/*
 * Header record mapped to the Bill_SelfMadeOrderIndex table. BillNumberID is flagged as an
 * identity column. Details and both user-defined members carry IgnoreColumn, so they travel with
 * the header in memory but are excluded from its column mapping. BillDate, BillTime and CreateDate
 * default to the moment the object is constructed. StopReason defaults to an empty string and
 * ImportType defaults to -999.
 */
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    [Serializable]
    [TableMapper("Bill_SelfMadeOrderIndex")]
    public class Bill_SelfMadeOrderIndex_Entity : IEntity
    {
        public DateTime BillDate { get; set; } = DateTime.Now;

        public string StopReason { get; set; } = "";
        public int ImportType { get; set; } = -999;

        public DateTime BillTime { get; set; } = DateTime.Now;

        public DateTime CreateDate { get; set; } = DateTime.Now;

        public Bill_SelfMadeOrderIndex_Entity()
        {
        }

        /// <summary>
        /// Flagged as an identity column, so its value comes from the database on insert rather
        /// than from the caller.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public string BillCode { get; set; }

        public int SID { get; set; }

        public int WID { get; set; }

        public int EID { get; set; }

        public bool IsStop { get; set; }

        public bool IsDone { get; set; }

        public bool IsReceive { get; set; }

        /// <summary>
        /// 是否已被单据参照
        /// </summary>
        public bool IsBillRefer { get; set; } = false;

        public string Explain { get; set; }

        public string Comment { get; set; }

        public decimal TotalQty { get; set; }

        /// <summary>
        /// IfAudit is an int, not a bool. In the subcontract save code only the value 1 counts as
        /// audited.
        /// </summary>
        public int IfAudit { get; set; }

        public int Auditor { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public DateTime? AuditTime { get; set; }

      
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// The detail lines have no initializer, so they stay null until assigned.
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadePlanBill_Entity> Details { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; } = null;


        /// <summary>
        /// 自定义字段
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; } = null;

        /// <summary>
        /// 是否为MRP生成的单据
        /// </summary>
        public bool IsMRPRefer { get; set; } = false;
    }
}
