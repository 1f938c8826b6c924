/*
 * Page controller that copies the "title" page parameter into the template context, so the heading
 * comes from whoever opened the page.
 */
using Galbenia.Web.Script;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Base.WorkGroup
{
    /// <summary>
    /// Page控制端.
    /// </summary>
    public class WorkGroupCondition : Page
    {
        /// <summary>
        /// 初始化方法，在执行Carpa框架标准生命周期中的唯一个初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.Context["title"] = pageParams.GetValue<string>("title");
        }
    }
}
