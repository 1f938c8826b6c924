/*
 * Result of DeleteBills, splitting the requested bills into SuccessBills and FailedBills; both
 * lists are null unless filled.
 */
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Response
{
    public class DeletedBillResponse
    {
        public List<DeletedBillParams> SuccessBills { get; set; }
        public List<DeletedBillParams> FailedBills { get; set; }
    }

    public class DeletedBillParams
    {
        public long BillnumberId { get; set; }

        public int BillType { get; set; }

        /// <summary>
        /// Carries a per-bill message beside the same key fields as BillBaseParams.
        /// </summary>
        public string Msg { get; set; }
    }
}
