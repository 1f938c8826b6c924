/*
 * Bind takes the BillType enum, not the int used by IBillAppConfiguration.Bind, plus an optional
 * callback on the exposed configuration.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System;

namespace TelriDor
{
    /// <summary>
    /// 激活单据提供
    /// </summary>
    public interface IBillBaseAppService
    {
        IBillAppConfiguration Configuration { get; set; }

        void Bind(BillType billtype, Action<IBillAppConfiguration> action = null);
    }
}
