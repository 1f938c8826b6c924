/*
 * Serializable page parameters for the base-info settings: Otype selects the query branch, and a
 * null ConfigModuleId yields an empty result.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting.Dtos
{
    //基础资料设置页面所用参数实体
    [Serializable]
    public class BaseInfoUserParamSettingPageParams:PageBaseParams
    {
        public int? Otype { get; set; }
        //模块id
        public string ConfigModuleId { get; set; }

        
        public int ConfigModulePart { get; set; }
    }
}
