/*
 * Selector test page that binds the query-condition data source to the currency source type when
 * it initializes.
 */
using Ac.Core;
using Ac.Web.Core;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Test
{
    /// <summary>
    /// 选择器测试
    /// </summary>
    public class SelectTest : Page
    {
        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.Currency);
        }
    }
}
