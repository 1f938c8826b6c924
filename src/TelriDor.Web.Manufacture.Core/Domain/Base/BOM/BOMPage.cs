/*
 * Generic page controller for BOM pages, adding nothing to ParamsPagerController.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Runtime;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    public class BOMPage<T> : ParamsPagerController<T> where T : PageBaseParams
    {
      
    }
}
