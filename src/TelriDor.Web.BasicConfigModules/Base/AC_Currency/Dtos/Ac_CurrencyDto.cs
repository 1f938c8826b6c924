/*
 * Page parameters holding one integer, Delete, which none of the code here reads.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency.Dtos
{
    /// <summary>
    /// 货币删除参数
    /// </summary>
    [Serializable]
    public class Ac_CurrencyDto : PageBaseParams
    {
        public int Delete { get; set; }
    }
}
