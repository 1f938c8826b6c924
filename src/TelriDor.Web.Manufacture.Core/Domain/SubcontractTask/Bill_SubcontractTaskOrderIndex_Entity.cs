/*
 * Header record of a subcontract task bill, mapped by the ORM attributes to the
 * Bill_SubcontractOrderIndex table. Columns hold the bill's identity, dates, stop state, audit and
 * user stamps, totals and tax figures. Members marked IgnoreColumn carry detail lines, products
 * and user-defined fields alongside the header.
 */
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    [TableMapper("Bill_SubcontractOrderIndex", "")]
    [Serializable]
    public class Bill_SubcontractTaskOrderIndex_Entity : IEntity, IModel
    {
        /// <summary>
        /// Marked as an identity column, so the database supplies this key on insert.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// These defaults take the clock at construction, so an unset date holds the moment the
        /// object was created.
        /// </summary>
        public System.DateTime BillDate { get; set; } = System.DateTime.Now;
        public int SID { get; set; }
        public int EID { get; set; }
        public int DealBID { get; set; }
        public string StopReason { get; set; } = "";
        public bool IsStop { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public decimal TotalQty { get; set; }
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// Starts at -999 unless the caller sets it.
        /// </summary>
        public int ImportType { get; set; } = -999;
        [IgnoreColumn]
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public int Maker { get; set; }
        public int Reviser { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public System.DateTime BillTime { get; set; } = System.DateTime.Now;
        public DateTime? AuditTime { get; set; }
        public DateTime CreateDate { get; set; } = System.DateTime.Now;
        public int DID { get; set; }
        [IgnoreColumn]
        public List<Bill_SubcontractTaskBill_Entity> Details { get; set; }
        [IgnoreColumn]
        public List<Bill_SubcontractTaskBill_Product_Entity> Products { get; set; }
        /// <summary>
        ///   表单自定义字段
        /// </summary>
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        ///   表单自定义字段
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        public decimal Rate { get; set; }
        public int CID { get; set; }
        public decimal Tax { get; set; }
        public int PrePriceNum { get; set; }
        /// <summary>
        /// Defaults to 1 when not set.
        /// </summary>
        public int SubcontractType { get; set; } = 1;
        public bool IsMain { get; set; }
    }
}
