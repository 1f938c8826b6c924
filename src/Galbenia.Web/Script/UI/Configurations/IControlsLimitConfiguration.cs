using System.Collections.Generic;

namespace Galbenia.Web.Script.UI.Configurations
{
    /// <summary>
    /// 有权限限制的控件配置文件
    /// </summary>
    public interface IControlsLimitConfiguration : IControlsConfiguration
    {
        /// <summary>
        /// 获取有单位限制情况的文件控件配置内容
        /// </summary>
        /// <returns></returns>
        IList<ControlsConfigurationEntity> GetUserLimitControlsData(ScriptContext context, string dataField, ScriptControl control);

        /// <summary>
        /// 获取表格配置的默认内容
        /// </summary>
        /// <returns></returns>
        IList<ControlsConfigurationEntity> GetGridProfileDefultData(ScriptContext context, string dataField, ScriptControl control);
    }
}
