/*
 * Names the other in/out type record to edit by ID, plus its integer bill type.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class OtherInOutTypeEditPageParam : PageBaseParams
    {
        public int ID { get; set; }
        public int BillType { get; set; }
    }
}
