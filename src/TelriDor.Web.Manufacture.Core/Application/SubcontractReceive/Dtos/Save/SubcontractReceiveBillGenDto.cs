/*
 * Serializable request types for generating subcontract receive bills: the input carries bill
 * type, generation options, page and grid settings and paired ID/full-name fields, and each detail
 * row names one source bill by number ID, ID and code, with fail type and fail bill ID fields.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save {
    [Serializable]
    public class GenSubcontractReceiveBillInput {
        public int BillType { get; set; }
        public int GenType { get; set; }
        public int GenBillIsPass { get; set; }
        public string GenScope { get; set; }
        public int GridCount { get; set; }
        public bool Record { get; set; }
        public string PageID { get; set; }
        public int DealBID { get; set; }
        public string DealBFullName { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }

        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }

        /// <summary>
        /// Holds one entry per source bill. The class leaves it uninitialized, so it stays null
        /// until a caller sets it.
        /// </summary>
        public List<GenSubcontractReceiveBillDetail> Details { get; set; }



    }

    [Serializable]
    public class GenSubcontractReceiveBillDetail {
        public long BillNumberID { get; set; }
        public int ID { get; set; }
        public int FailType { get; set; }
        public int FailBillID { get; set; }
        public string BillCode { get; set; }
    }
}
