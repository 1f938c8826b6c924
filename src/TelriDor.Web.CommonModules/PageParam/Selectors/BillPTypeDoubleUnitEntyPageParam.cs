/*
 * Carries a product id, a unit id, a quantity kept as text, and the product's user code and full
 * name to a page.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class BillPTypeDoubleUnitEntyPageParam : PageBaseParams
    {
        public int PID { get; set; }
        public int UID { get; set; }
        public string Qty { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
    }
}
