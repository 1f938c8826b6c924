/*
 * Registers the grid-column and user-defined-field configurations in the IoC container with
 * singleton lifestyle.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script.UI.Configurations;
using TelriDor.Web.Core.UserParam;
using TelriDor.Web.FrameWorks.ControlsEx;

namespace TelriDor.Web.Config.ControlsEx
{
    /// <summary>
    /// 控件扩展注册: 表格列与自定义字段的配置(按约定注册之外的两个)
    /// </summary>
    public class TelriDorControlsExRegister : ITelriDorControlsExRegister, ISingletonDependency
    {
        /// <summary>
        /// Both registrations use the Singleton lifestyle, so every resolve of either interface
        /// shares one instance.
        /// </summary>
        public void Register()
        {
            IocManager.Instance.RegisterIfNot<IGridConfiguration, GridConfiguration>(DependencyLifeStyle.Singleton);
            IocManager.Instance.RegisterIfNot<IUserDefineConfiguration, UserDefineConfiguration>(DependencyLifeStyle.Singleton);
        }
    }
}
