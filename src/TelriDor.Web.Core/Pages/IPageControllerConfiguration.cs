using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using System.Linq;

namespace TelriDor.Web.Core.Pages
{
    public interface IPageControllerConfiguration
    {
        /// <summary>
        /// 应用程序虚拟根目录
        /// </summary>
        string AppRootPath { get; }

        /// <summary>
        /// 是否允许用户动态动态设置参数数量
        /// </summary>
        bool PageAllowUserParams { get; set; }

        /// <summary>
        /// 是否需要登录
        /// </summary>
        bool IsNeedLogin { get; set; }

        /// <summary>
        /// 使用权限验证器
        /// </summary>
        bool IsLimitValidator { get; set; }

        /// <summary>
        /// Initialize the configuration from the script context
        /// </summary>
        /// <param name="context"></param>
        void Initialize(ScriptContext context);

        /// <summary>
        /// Marks a page with user defined content.
        /// </summary>
        bool IsUserDefine { get; set; }
    }
}
