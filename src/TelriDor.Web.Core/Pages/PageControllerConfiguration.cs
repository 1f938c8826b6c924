/*
 * Default page controller settings. User params, login, limit validation and the user-defined flag
 * all start true. The root path is read from WebUtils. Initialize writes the fixed value 999 into
 * the script context under ProdcutClassify.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public class PageControllerConfiguration : IPageControllerConfiguration
    {
        public bool PageAllowUserParams { get; set; } = true;

        public bool IsNeedLogin { get; set; } = true;

        /// <summary>
        /// 是否校验权限
        /// </summary>
        public bool IsLimitValidator { get; set; } = true;

        /// <summary>
        /// 是否自定义页面（页面架构工具）
        /// </summary>
        public bool IsUserDefine { get; set; } = true;

        public string AppRootPath
        {
            get { return WebUtils.AppRootPath; }
        }

        public void Initialize(ScriptContext context)
        {
            context["ProdcutClassify"] = 999;
        }
    }
}
