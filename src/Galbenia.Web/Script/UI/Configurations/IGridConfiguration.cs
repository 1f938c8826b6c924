using System.Collections.Generic;

namespace Galbenia.Web.Script.UI.Configurations
{
    /// <summary>
    /// 表格配置: the default grid profile entries a program adds.
    /// </summary>
    public interface IGridConfiguration : IControlsConfiguration
    {
        IList<ControlsConfigurationEntity> GetProfileDefultData();
    }
}
