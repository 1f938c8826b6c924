/*
 * Condition page for the item line view; Initialize runs only the base page setup and adds no
 * context values.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.NewACItem
{
    public class NewACItemLineCondition : Galbenia.Web.Script.Page
    {
        #region 初始化调用

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion
    }
}
