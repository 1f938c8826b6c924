/*
 * Holds a bill as loaded: header values with totals, the Details row list, and separate Products
 * and MaterialDetails lists built from the load row types. All members are plain auto-properties,
 * so each list is null until assigned.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBackBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse
    {
        public int GridType { get; set; }
        public List<SelfMadeMaterialBackBillDetailDto> Details { get; set; }
        /// <summary>
        /// Draft has no initializer here, so it is false unless set, whereas
        /// SelfMadeMaterialBackBillIndexDto starts it at true.
        /// </summary>
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        public int WOutID { get; set; }
        public string WOutFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int ImportType { get; set; }
        public int WithFile { get; set; }
        public int IfGetLastMatr { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        /// <summary>
        /// OtherInOutType is a plain int here but nullable in SelfMadeMaterialBackBillIndexDto, so
        /// a null there must become some number when copied here.
        /// </summary>
        public int OtherInOutType { get; set; }
        public string OtherTypeFullName { get; set; }
        public int IfAudit { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public DateTime? PostTime { get; set; }
        public List<SelfMadeMaterialBackBill_Product_LoadBillDto> Products { get; set; }

        public List<SelfMadeMaterialBackBill_Material_LoadBillDto> MaterialDetails { get; set; }
    }
}
