/*
 * Maps the Bill_InvoiceIndex invoice header and also carries, outside the table, three detail
 * lists and the user-defined data. Members marked IgnoreColumn are not written by the ORM with
 * this row, so the detail lists and user-defined entries are saved by other code. Most fields have
 * initializers, so a new header starts with zeros, empty strings and empty lists rather than
 * nulls.
 */
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain
{
    [Serializable]
    [TableMapper("Bill_InvoiceIndex", "")]
    public class Bill_InvoiceIndex_Entity : IEntity
    {
        public Bill_InvoiceIndex_Entity() { }

        /// <summary>
        /// Resets only BillNumberID to 0; every other field keeps its current value.
        /// </summary>
        public void Initializer()
        {
            this.BillNumberID = 0;
        }

        [ColumnMapper(IsIdentity = true)]
        public  long BillNumberID { get; set; } = 0;

        public  string BillCode { get; set; } = "";

        public  string InvoiceCode { get; set; } = "";

        public  int BillType { get; set; } = 0;

        public  int InvoiceMode { get; set; } = 0;

        public  int MakeOutMode { get; set; } = 0;

        public  string Comment { get; set; } = "";

        public  string Explain { get; set; } = "";
        
        public  int BID { get; set; } = 0;
		
		public  int EID { get; set; } = 0;
		
		public  int DID { get; set; } = 0;

        public  int SID { get; set; } = 0;

        public  int CID { get; set; } = 0;
		
		public  int Maker { get; set; } = 0;

		public int Reviser { get; set; } = 0;

		/// <summary>
		/// Nullable, but it starts at 0 rather than null, so a fresh header holds 0 until it is
		/// set.
		/// </summary>
		public  int? Auditor { get; set; } =0;

        /// <summary>
        /// Filled with the time of construction, but IgnoreColumn keeps it out of the mapped
        /// columns.
        /// </summary>
        [IgnoreColumn]
        public DateTime CreateDate { get; set; } = DateTime.Now;
		
		/// <summary>
		/// Has no initializer, so it stays DateTime.MinValue until the caller sets it, unlike
		/// BillTime below.
		/// </summary>
		public  DateTime BillDate { get; set; }

        public  DateTime BillTime { get; set; } = DateTime.Now;

        public  DateTime? LastUpdateTime { get; set; }
		
		public  DateTime? CheckTime { get; set; }


        #region 保存数据库的一些缓存字段
        /// <summary>
        /// Hidden from the debugger's variable view so that only the TotalQty property shows. The
        /// same pattern repeats for the other cached totals.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private decimal totalQty = 0;
        /// <summary>
        /// 缓存的开单记录数量
        /// </summary>
		public  decimal TotalQty { get =>this.totalQty;   set=> this.totalQty = value; }

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private decimal totalMoney= 0;
        /// <summary>
        /// 缓存的开单金额
        /// </summary>
		public  decimal TotalMoney { get => this.totalMoney; set => this.totalMoney = value; }
        #endregion

        public  decimal Rate { get; set; } = 0;

        /// <summary>
        /// Starts at -999 rather than 0.
        /// </summary>
        public  int ImportType { get; set; } = -999;
		
		public  int IfAudit { get; set; } = 0;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private decimal tax = 0;
        /// <summary>
        /// 税额	
        /// </summary>
		public  decimal Tax { get => this.tax; set => this.tax = value; }

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private decimal nTotalMoney = 0;
        /// <summary>
        /// 本位币发票金额
        /// </summary>
		public  decimal NTotalMoney { get => this.nTotalMoney; set => this.nTotalMoney = value; }

        /// <summary>
        /// Initialized to an empty list so callers can add rows without a null check.
        /// UserDefineIndex and UserDefineDetail below have no initializer and start as null.
        /// </summary>
        [IgnoreColumn]
        public  IList<Bill_Invoice_HandMade_Entity> HandMadeDetails { get; set; } = new List<Bill_Invoice_HandMade_Entity>();

        [IgnoreColumn]
        public  IList<Bill_InvoiceBill_Entity> Details { get; set; } = new List<Bill_InvoiceBill_Entity>();

        [IgnoreColumn]
        public  IList<Bill_Invoice_PType_Entity> PtypeDetails { get; set; } = new List<Bill_Invoice_PType_Entity>();

        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        [IgnoreColumn]
        public IList<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
