/*
 * A serializable page parameter that carries one error text and a list of error messages, which
 * the OrderDelBatchError page reads.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    [Serializable]
    public class OrderDelBatchErrorParam:PageBaseParams
    {
        public string Error { get; set; }
        public List<string> ErrorMsg { get; set; }

    }
}
