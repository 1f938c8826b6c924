using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Invoker.Basic;
using TelriDor.Web.Api.Invoker.Bill;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorApi
{
    /// <summary>
    /// The open API's invokers (036's Invoker folder): a call bound to the container as ApiBootstrapper hands
    /// it out, run behind the login up to the caller's user lookup on the master database; a failure there
    /// comes back as ExecuteFailed with its cause, never as a success.
    /// </summary>
    [Collection("ContentRoot")]
    public class OpenApiInvokerTests
    {
        private static ApiParameter Call(string method, string body) => new ApiParameter(new System.Web.HttpRequest(new Microsoft.AspNetCore.Http.DefaultHttpContext().Request))
        {
            UserId = 5,
            ApiInfo = new ApiInfoDto { DBName = "erp_3" },
            ApiMethod = new ApiMethodInfo(method),
            Body = body,
        };

        private class BrandApi : PtypeBrandInvoker
        {
            public ApiResponse Run(ApiParameter call) { ApiParameter = call; return Execute(call); }
        }

        [Fact]
        public void ABrandSaveThatTheServiceRefusesAnswersAFailureCode()
        {
            using var login = LoggedIn();
            var api = new BrandApi();
            api.IocBinding(IocManager.Instance);
            // no name: the brand service saves nothing and answers Id -1
            var response = api.Run(Call("FxApi.PtypeBrand.SavePtypeBrand", "{\"UserCode\":\"B01\"}"));
            Assert.Equal((int)ApiCode.SavePtypeFailed, response.Code);
        }

        [Fact]
        public void APtypeLookupReachesTheMasterDatabaseAndFailsThere()
        {
            using var login = LoggedIn();
            var api = new PtypeInvoker();
            api.IocBinding(IocManager.Instance);
            var response = api.Invoke(Call("FxApi.Ptype.GetPtypeInfo", "{\"PID\":1}"));
            Assert.Equal((int)ApiCode.ExecuteFailed, response.Code);
            Assert.StartsWith("调用基本信息API失败！", response.Msg);
        }

        [Fact]
        public void ABuyBillSaveReachesTheMasterDatabaseAndFailsThere()
        {
            using var login = LoggedIn();
            var api = new BuyBillInvoker();
            api.IocBinding(IocManager.Instance);
            var response = api.Invoke(Call("FxApi.BuyBill.Save", "{}"));
            Assert.Equal((int)ApiCode.ExecuteFailed, response.Code);
            Assert.StartsWith("单据保存调用失败！", response.Msg);
        }
    }
}
