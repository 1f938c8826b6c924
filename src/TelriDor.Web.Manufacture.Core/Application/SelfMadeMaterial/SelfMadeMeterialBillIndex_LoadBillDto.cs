/*
 * Holds one bill as a serializable response: the inherited index fields, header values such as
 * warehouse, workshop, employee, audit flag and totals, and its rows. Rows are kept in three
 * separate lists: Details, finished-product rows in Products, and material rows in
 * MaterialDetails.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMeterialBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// 表格类型(1-单据列表 2-拼单)
        /// </summary>
        public int GridType { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// Holds a different row type from Products and MaterialDetails.
        /// </summary>
        public List<SelfMadeMaterialBillDetailDto> Details { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int KOutID { get; set; }
        public string KOutFullName { get; set; }
        public int IfGetLastMatr { get; set; }
        public int WInID { get; set; }
        public string WInFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int WithFile { get; set; }
        public int ImportType { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int OtherInOutType { get; set; }
        public string OtherTypeFullName { get; set; }
        public int IfAudit { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// Nullable, so a bill can carry no post time.
        /// </summary>
        public DateTime? PostTime { get; set; }
        /// <summary>
        /// Each product row defaults IsProduct to true and can carry its own ProcedureMaterial
        /// list.
        /// </summary>
        public List<SelfMadeMaterialBill_Product_LoadBillDto> Products { get; set; }
        /// <summary>
        /// Material rows hold their own task-bill links, warehouse, cargo location and cost fields.
        /// </summary>
        public List<SelfMadeMaterialBill_Material_LoadBillDto> MaterialDetails { get; set; }
    }
}
