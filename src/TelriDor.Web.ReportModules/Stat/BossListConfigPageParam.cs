using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat
{
    /// <summary>
    /// 老板一张表参数
    /// </summary>
    [Serializable]
    public class BossListConfigPageParam : PageBaseParams
    {

    }
}
