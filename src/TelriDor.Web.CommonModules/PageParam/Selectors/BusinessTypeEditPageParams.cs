/*
 * Names the business-type record to edit by ID, plus its integer bill type.
 */
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    public class BusinessTypeEditPageParams : PageBaseParams
    {
        public int ID { get; set; }
        public int BillType { get; set; }
    }
}
