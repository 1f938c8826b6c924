/*
 * Serializable page parameters that add one integer ProduceModelID to the base page parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences
{
    [System.Serializable]
    public class ProduceModelBillPageParams : PageBaseParams
    {
        public int ProduceModelID { get; set; }
    }
}
