/*
 * Serializable product unit list parameters that add nothing to PageBaseParams.
 */
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.PageReferences
{    
    [Serializable]
    public class PTypeUnitListPageParams : PageBaseParams
    {

    }

}
