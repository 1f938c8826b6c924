/*
 * Page controller for changing the operator password: construction resolves the
 * IModflyOperatorPassword service, Initialize puts its visibility flag and the SaaS setting into
 * the page context, and the two web methods hand requests straight to that service, which does all
 * checking and storage.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Service;

namespace TelriDor.Web.OpManage.ModflyOperatorPassword
{
    /// <summary>
    /// Marked NoNeedLogin, yet the service still reads the company from SessionManager for every
    /// query.
    /// </summary>
    [NoNeedLogin]
    public class ModflyOperatorPassword : ParamsPagerController
    {
        public IModflyOperatorPassword addservice { get; }
        public ModflyOperatorPassword()
        {
            addservice = Resolve<IModflyOperatorPassword>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // True when the master account of the session's company has a nonzero login count or a
            // stored password.
            Context["visible"] =addservice.getVisible();
            Context["issaas"] = TelriDor.Web.Config.MasterConfigSettings.IsSaas;
            
        }
        [WebMethod]
        public ResultInfo saveNewPwd(ModflyOperatorPasswordDto dto)
        {
            return addservice.saveNewPwd(dto);
        }
        [WebMethod]
        public ResultInfo OrginalPasswordValidate(string pwd)
        {
            return addservice.OrginalPasswordValidate(pwd);
        }
    }
}
