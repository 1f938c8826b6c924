/*
 * Page parameters for editing standard BOM materials; adds nothing to PageBaseParams.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    public class StandardBOMMaterialsEditParams : PageBaseParams
    {
    }
}
