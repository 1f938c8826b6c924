/*
 * Page parameters naming the report; UserDefine defaults to true and gates condition
 * customisation.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.ReportSearchConditonConfig.Param
{
    [Serializable]
    public class ReportSearchConditionConfigParam : PageBaseParams
    {
        public string ReportName { get; set; }

        // 用户自定义
        public bool UserDefine { get; set; } = true;
    }
}
