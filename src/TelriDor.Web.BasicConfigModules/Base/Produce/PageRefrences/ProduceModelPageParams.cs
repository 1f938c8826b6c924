/*
 * Serializable filter set for the production model list. ProduceModelDataSource fills it from
 * lowercase query keys and passes each field as a procedure parameter.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences
{
    [Serializable]
    public class ProduceModelPageParams : PageBaseParams
    {
        public string ProduceModelName { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Comment { get; set; }
    }
}
