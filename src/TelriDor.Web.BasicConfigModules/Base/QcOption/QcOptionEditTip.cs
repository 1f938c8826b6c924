/*
 * Shows the result of a batch add or edit of schemes: success and failure counts, and the failed
 * product rows, passed in through the page parameters.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 商品质检方案新增修改弹出页面
    /// </summary>
    public class QcOptionEditTip : ParamsPagerController<QcOptionEditTipParam> {
        public override void Initialize() {
            base.Initialize();
            // These values are only copied from pageParams into Context; nothing is computed here.
            Context["SuccessCount"] = pageParams.SuccessCount;
            Context["ErrorCount"] = pageParams.ErrorCount;
            Context["ResultData"] = pageParams.ResultData;
        }
    }
}
