/*
 * Parameters for the add/edit currency dialog. A CId of 0 opens it for a new currency, and a
 * positive CId opens edit mode. Rate and EditType are passed through to the view as strings.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency.Dtos
{
    /// <summary>
    /// 货币添加参数
    /// </summary>
    [Serializable]
    public class Ac_CurrencyAddDto : PageBaseParams
    {
        public int CId { get; set; }

        public int BasisType { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Rate { get; set; }

        public string EditType { get; set; }

        public int IsUse { get; set; }
    }
}
