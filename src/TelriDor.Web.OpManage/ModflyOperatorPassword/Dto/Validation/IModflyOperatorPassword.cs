/*
 * Declares the operator-password contract: saving a new password, checking the current password
 * before a change, and reporting a visibility flag, with results given as ResultInfo or bool.
 */
using TelriDor;
using TelriDor.Web.OpManage.ModflyOperatorPassword;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Service;
using JalviTec;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto;


namespace TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation
{
    public interface IModflyOperatorPassword
    {
        ResultInfo saveNewPwd(ModflyOperatorPasswordDto input);

        bool getVisible();

        ResultInfo OrginalPasswordValidate(string pwd);
    }
}
