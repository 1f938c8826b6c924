// Stand-in: the cloud platform's customer, account-set, licence-lock and user-binding services that
// ApiYunRegister registers are not in this project (the cloud commands this server through them);
// each answers every call with a refusal, the licence-lock one included.
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Invoker
{
    public abstract class YunServiceInvoker : OpenApi
    {
        public override ApiResponse Invoke(ApiParameter apiParameter)
        {
            return new ApiResponse(ApiCode.ExecuteFailed, "云端服务不在本机: " + apiParameter.MethodName);
        }
    }

    public class CustomerInvoker : YunServiceInvoker { }

    public class AccountInvoker : YunServiceInvoker { }

    public class DogInvoker : YunServiceInvoker { }

    public class UserInvoker : YunServiceInvoker { }
}
