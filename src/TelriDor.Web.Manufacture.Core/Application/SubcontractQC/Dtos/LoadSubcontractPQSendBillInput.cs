/*
 * Request for loading subcontract QC send bills that carries source ids, counterparty, handler and
 * department on top of the shared bill-loading fields.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    public class LoadSubcontractPQSendBillInput : LoadBillBaseDto
    {
        public List<int> Ids { get; set; }

        public int DealBID { get; set; }

        /// <summary>
        /// 经手人编号
        /// </summary>
        public int EID { get; set; }

        public int DID { get; set; }
    }
}
