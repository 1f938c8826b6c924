/*
 * Two plain data holders: one describes a bill by IDs, code and full name, the other is a batch
 * result with a success flag, a list of strings, success and error counts, and a message.
 */
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    public class BillOrderDto
    {
        public int BillNumberID { get; set; }
        public int ID { get; set; }
        public string BillCode { get; set; }
        public string FullName { get; set; }
    }
    public class BillOrderResult
    {
        public bool Success { get; set; }

        public List<string> data { get; set; }
        public int Count { get; set; }
        public int ErrorCount { get; set; }

        public string Message { get; set; }
    }
}
