using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.PageReferences;
using TelriDor.Web.Core.Extension;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Pages.SystemControllers.Entities;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences
{    
    /// <summary>
    /// Marked serializable so the parameters can be kept with the page state; it adds no members to
    /// the base parameters.
    /// </summary>
    [Serializable]
    public class PTypeUnitListPageParams : PageBaseParams
    {

    }

}
