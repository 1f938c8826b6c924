/*
 * Holds the serializable input for generating self-made dispatch bills. It carries the page id,
 * bill type, generation options, grid count, a record flag, four ID/full-name pairs, a show type
 * and the chosen source lines.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Common.GenerateBillConditions.Dtos
{
    [Serializable]
    public class GenSelfMadeDispatchBillInput
    {
        public String PageId { get; set; }
        public Int32 BillType { get; set; }
        public Int32 GenType { get; set; }
        public Int32 GenBillIsPass { get; set; }
        public String GenScope { get; set; }
        public Int32 GridCount { get; set; }
        public Boolean Record { get; set; }
        public Int32 BID { get; set; }
        public String BFullName { get; set; }
        public Int32 KID { get; set; }
        public String KFullName { get; set; }
        public Int32 EID { get; set; }
        public String EFullName { get; set; }
        public Int32 DID { get; set; }
        public String DFullName { get; set; }
        public string ShowType { get; set; }
        /// <summary>
        /// Each detail names a source line by BillNumberID, line ID and BillCode.
        /// </summary>
        public List<GenSelfMadeDispatchBillDetail> Details { get; set; }
    }
    [Serializable]
    public class GenSelfMadeDispatchBillDetail
    {
        public Int64 BillNumberID { get; set; }
        public Int64 ID { get; set; }
        public String BillCode { get; set; }
    }
}
