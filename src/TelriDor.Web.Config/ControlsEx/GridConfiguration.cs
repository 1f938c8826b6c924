/*
 * Supplies grid profile defaults by always returning a new empty list, so grids receive no added
 * attributes from here.
 */
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.UI.Configurations;
using System.Collections.Generic;

namespace TelriDor.Web.Config.ControlsEx
{
    /// <summary>
    /// 表格配置
    /// </summary>
    public class GridConfiguration : IGridConfiguration
    {
        public IList<ControlsConfigurationEntity> GetProfileDefultData()
        {
            return new List<ControlsConfigurationEntity>();
        }
    }
}
