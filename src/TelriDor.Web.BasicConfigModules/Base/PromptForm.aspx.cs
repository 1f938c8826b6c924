/*
 * Login-only prompt page whose Initialize performs only the base Page setup and sets no Context
 * values.
 */
using Galbenia.Web.Script;

using TelriDor.Web.OpManage.Core;
namespace TelriDor.Web.BasicConfigModules.Base
{
    /// <summary>
    /// PromptForm 的摘要说明
    /// </summary>
    [NeedLogin]
    public class PromptForm : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
