/*
 * Backs the page that copies a product's quality-inspection scheme. Initialize puts the source
 * scheme id, product id and product name from the page parameters into Context for the page, and
 * Save passes the submitted copy request straight to IQcOptionAppService.CopyQcOption. Opening the
 * page needs only the view permission, which QcOptionLimitValidator checks.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Application.Services.QcOption;
using TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    /// <summary>
    /// 商品质检方案复制
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(QcOptionLimitValidator), QcOptionPagePowerItem.SeePage)]
    public class QcOptionCopy : ParamsPagerController<QcOptinCopyPageParams> {
        private IQcOptionAppService qcOptionAppService;

        public QcOptionCopy() {
            qcOptionAppService = base.Resolve<IQcOptionAppService>();
        }

        public override void Initialize() {
            base.Initialize();
            // These values identify the scheme being copied and the product it belongs to, so the
            // page can show them and send them back with the copy request.
            Context["pqsid"] = pageParams.PQSId;
            Context["pid"] = pageParams.PID;
            Context["pfullname"] = pageParams.PFullName;
        }

        [WebMethod]
        public ResultInfo Save(QcOptionCopyInput obj) {
            return qcOptionAppService.CopyQcOption(obj);
        }
    }
}
