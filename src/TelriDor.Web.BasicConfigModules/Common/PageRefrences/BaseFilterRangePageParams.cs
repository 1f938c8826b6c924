/*
 * Carries the comma-joined kind string that BaseFilterRange splits to choose its dialog labels.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Common.PageRefrences
{
    [Serializable]
    public class BaseFilterRangePageParams : PageBaseParams
    {
        public string DbName { get; set; }
    }
}
