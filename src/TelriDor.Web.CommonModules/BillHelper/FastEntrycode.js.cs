/*
 * Page that copies the griddatafield query-string value into its context as GridDataField during
 * initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public   class FastEntrycode:Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // A missing or empty parameter is stored as an empty string rather than null.
            this.Context["GridDataField"] = string.IsNullOrEmpty(Request.QueryString["griddatafield"]) ? string.Empty : Request.QueryString["griddatafield"].ToString();
        }
    }
}
