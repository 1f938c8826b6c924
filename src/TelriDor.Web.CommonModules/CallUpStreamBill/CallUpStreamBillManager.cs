/*
 * Picks the call-up data provider by the target bill type and returns what its Result builds. The
 * BillType enum name, prefixed with CALL___, must equal the name a provider is registered under,
 * as on the retail and sale providers; otherwise the caller gets null.
 */
using System;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    public class CallUpStreamBillManager : ICallUpStreamBillManager, ITransientDependency
    {
        /// <summary>
        /// ioc管理器
        /// </summary>
        private IIocManager iocManager { get; set; }
        /// <summary>
        /// 请求参数
        /// </summary>
        protected CallUpSourceBillInput queryParams { get; set; }

        public CallUpStreamBillManager(IocManager ioc, CallUpSourceBillInput input)
        {
            iocManager = ioc;
            queryParams = input;
        }
        public ICallUpStreamDto Execute()
        {
            var toBillType = Enum.GetName(typeof(BillType), queryParams.BillType);
            var fromBillType = Enum.GetName(typeof(BillType), queryParams.SourceBillType);
            // Enum.GetName gives null for a value BillType does not define, so an undefined target
            // or source type ends the call with null; the source name is only checked here.
            if (toBillType.IsNullOrEmpty() || fromBillType.IsNullOrEmpty())
            {
                return default(ICallUpStreamDto);
            }
            // For example, RETAILSALE_VCHTYPE gives CALL___RETAILSALE_VCHTYPE.
            var servieName = $"CALL___{toBillType}";
            if (!iocManager.IocContainer.Kernel.HasComponent(servieName))
            {
                return default(ICallUpStreamDto);
            }
            // The anonymous object's input member supplies the provider constructor's parameter of
            // the same name.
            var dataManager = iocManager.Resolve<ICallUpStreamBillDataProvider>(servieName, new { input = queryParams });
            var data = dataManager.Result();
            return data;
        }
    }
}
