/*
 * Serializable page-parameter type for the exchange-deal page that adds nothing to PageBaseParams.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.ExchangeDeal
{
    [Serializable]
    public class ExchangeDealPageparams : PageBaseParams
    {
    }
}
