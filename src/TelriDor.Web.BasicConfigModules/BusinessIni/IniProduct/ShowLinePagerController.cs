/*
 * Passes the single-product caption from the page parameters into the view context, and declares
 * the serializable parameter object that carries it with a select-all flag.
 */
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct
{
    public class ShowLineCondition : ParamsPagerController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base initialization, which fills pageParams.
            Context["SinglePtypeCaption"] = this.pageParams.SinglePtypeCaption;
        }
    }

    // 库存明细查询参数对象
    [System.Serializable]
    public class ShowStockDetailConditionPageParam : PageBaseParams
    {
        public bool IsSelectAll { get; set; }

        /// <summary>
        /// 单品条件表头输入方式(注:下拉搜索IDCodeName,文本搜索Code)
        /// </summary>
        public string SinglePtypeCaption { get; set; }
    }
}
