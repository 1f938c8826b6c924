/*
 * Carries a product id, a customer id, a BIds string and an integer bill type to a history-bill
 * page.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class HistoryBillPageParam : PageBaseParams
    {
        public int Pid { get; set; }
        public int Cid { get; set; }
        public string BIds { get; set; }
        public int Billtype { get; set; }
    }
}
