using TelriDor.Web.OpManage.Core.Dtos;

namespace TelriDor.Web.OpManage.Core.LoginCenterApi.Provider
{
    /// <summary>
    /// The login centre's account endpoints: an account set's activation, display and removal.
    /// </summary>
    public class AccountApiProvider : LoginCenterApiBaseProvider
    {
        public ResultInfo Active(AccountDto request)
        {
            return Invoker<AccountDto>("/api/Account/Active", request).ToResultInfo();
        }

        public ResultInfo Display(AccountDto request)
        {
            return Invoker<AccountDto>("/api/Account/Display", request).ToResultInfo();
        }

        public ResultInfo Del(AccountDto request)
        {
            return Invoker<AccountDto>("/api/Account/Del", request).ToResultInfo();
        }

        /// <summary>Unbinds a third-party login (its unionid) from an operator of the account set.</summary>
        public ResultInfo UnBind(ThirdUnBindingDto request)
        {
            return Invoker<ThirdUnBindingDto>("/api/Account/UnBind", request).ToResultInfo();
        }
    }
}
