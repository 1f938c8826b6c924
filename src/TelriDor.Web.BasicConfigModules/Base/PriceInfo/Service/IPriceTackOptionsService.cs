/*
 * Declares one operation that saves price tracking options from a key-value dictionary and returns
 * a bool.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    /// <summary>
    /// 价格跟踪选项保存
    /// </summary>
    internal interface IPriceTackOptionsService
    {
        bool SavePriceTackOptions(Dictionary<string, object> dic);
    }
}
