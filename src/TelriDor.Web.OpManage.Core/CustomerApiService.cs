/*
 * Sends company add, update, update-company, delay and remove requests through the Invoker helpers
 * inherited from LoginCenterApiBaseProvider. Only Add passes Url() as the base address and asks
 * for a typed response, then maps its Code, Msg and Content into a ResultOutput. The other calls
 * use the overload without a response type and convert the reply with ToResultInfo.
 */
using TelriDor.Web.OpManage.Core.Dtos;
using TelriDor.Web.OpManage.Core.LoginCenterApi.Dtos;

namespace TelriDor.Web.OpManage.Core
{
    public class CustomerApiService : LoginCenterApiBaseProvider
    {
        public CustomerApiService() : base()
        {
        }

        public TelriDor.ResultOutput<LoginCenterUpdateStatus> Add(CompanyDto request)
        {
            var result = Invoker<CompanyDto, LoginCenterUpdateStatus>(Url(), "/api/Company/Add", request);
            return new ResultOutput<LoginCenterUpdateStatus>()
            {
                Code = result.Code,
                Msg = result.Msg,
                ResultData = result.Content
            };
        }

        public TelriDor.ResultInfo Update(CompanyDto request)
        {
            return Invoker<CompanyDto>("/api/Company/Update", request).ToResultInfo();
        }

        public TelriDor.ResultInfo UpdateCompany(CompanyUpdateDto request)
        {
            return Invoker<CompanyUpdateDto>("/api/company/UpdateCompany", request).ToResultInfo();
        }

        /// <summary>
        /// Delay and Remove are internal, so only code in this assembly can call them.
        /// </summary>
        internal TelriDor.ResultInfo Delay(CompanyDelayDto request)
        {
            return Invoker<CompanyDelayDto>("/api/Company/Delay", request).ToResultInfo();
        }

        internal TelriDor.ResultInfo Remove(CompanyRemoveDto request)
        {
            return Invoker<CompanyRemoveDto>("/api/Company/Remove", request).ToResultInfo();
        }

    }
}
