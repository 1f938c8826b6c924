/*
 * Registers the customer, account, lock and user API method names with the bootstrapper, mapping
 * each name to the invoker class that serves it.
 */
using TelriDor.Web.Api.Invoker;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Registers
{
    /// <summary>
    /// Api调用注册
    /// </summary>
    internal class ApiYunRegister
    {
        /// <summary>
        /// Names are passed exactly as written, in mixed casing. Each name goes to AddApi either
        /// alone or in a list with others under the same invoker type.
        /// </summary>
        internal void Register(ApiBootstrapper bootstrapper)
        {
            //客户信息管理API注册
            bootstrapper.AddApi<CustomerInvoker>("FxApi.Customer.delay");//超时松锁
            bootstrapper.AddApi<CustomerInvoker>("FxApi.Customer.AddOrUpdate");
            bootstrapper.AddApi<CustomerInvoker>("fxapi.customer.remove");//删除客户信息
            bootstrapper.AddApi<CustomerInvoker>(new List<string>()
            {
                "fxapi.customer.updateinfo",
                "fxapi.customer.sync"
            });

            //账套信息管理API注册
            bootstrapper.AddApi<AccountInvoker>(new List<string>()
            {
                "FxApi.Account.AddOrUpdate","FxApi.Account.Del","FxApi.Account.ResetPwd",
                "FxApi.Account.ResetPwdAll","FxApi.Account.Active"
            });

            //加密锁模块API注册
            bootstrapper.AddApi<DogInvoker>("FxApi.Dog.unbundling");
            bootstrapper.AddApi<DogInvoker>("FxApi.Dog.Update");
            // The lock names are spread over three calls, and every one maps to DogInvoker.
            bootstrapper.AddApi<DogInvoker>(new List<string>() {
                "FxApi.Dog.Active","FxApi.Dog.QueryStatus"
            });

            //用户信息管理API注册
            bootstrapper.AddApi<UserInvoker>(new List<string>()
            {
                "FxApi.User.BindUserInfo","FxApi.User.UnBindUserInfo","FxApi.User.GetBindUserInfo"
            });
        }
    }
}
