/*
 * Holds the header row of a subcontract material return bill, mapped to the Bill_SubcontractIndex
 * table. Product lines, material lines and user-defined data travel with it as lists marked
 * IgnoreColumn, so they stay out of the header row and are written by separate calls. BillDate and
 * BillTime default to the moment of construction, and ImportType defaults to -999.
 */
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    [TableMapper("Bill_SubcontractIndex", "")]
    [Serializable]
    public class SubcontractMaterialBackBillIndex_Entity : IBillIndexEntity
    {
        public DateTime BillDate { get; set; } = DateTime.Now;

        public int ImportType { get; set; } = -999;

        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// This is an identity column, so the database assigns it on insert.
        /// SubcontractMaterialBackDomainService treats zero or less as a bill not yet inserted and
        /// chooses insert over update on that basis.
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public string BillCode { get; set; }

        public int SID { get; set; }

        public int DID { get; set; }

        public int OtherInOutType { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }


        public decimal TotalQty { get; set; }

        public int IfGetLastMatr { get; set; }

        public int IfAudit { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public DateTime? LastUpdateTime { get; set; }


        public DateTime? CheckTime { get; set; }

        public DateTime? Posttime { get; set; }

        public int Poster { get; set; }

        /// <summary>
        /// Set to true when a new bill is inserted. The update statement in the domain service does
        /// not write this column, so an update leaves the stored value as it was.
        /// </summary>
        public bool Draft { get; set; }

        public int KInID { get; set; }

        public int EID { get; set; }

        public int RedWord { get; set; }

        public int DealBID { get; set; }

        public int BID { get; set; }

        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }




        //单据明细字段
        [IgnoreColumn]
        public List<SubcontractMaterialBackBill_Material_Entity> Details { get; set; }

        /// <summary>
        /// Before saving, each product line has this header's BillNumberID, BillType and SID copied
        /// into it, so values set on the lines themselves are overwritten.
        /// </summary>
        [IgnoreColumn]
        public List<SubcontractMaterialBackBill_Product_Entity> Products { get; set; }


        //用户自定义
        [IgnoreColumn]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
