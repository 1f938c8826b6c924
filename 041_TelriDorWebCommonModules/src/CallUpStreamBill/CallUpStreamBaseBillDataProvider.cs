using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.Dependency;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// 源单需配置
    /// input:query;
    /// bill数据基類
    /// </summary>
    public abstract partial class CallUpStreamBaseBillDataProvider<T> : ICallUpStreamBillDataProvider where T : ICallUpSourceBillInput
    {
        protected T queryParams { get; set; }
        /// <summary>
        /// Subclasses receive the request only through this constructor. The parameter name input
        /// is what the manager's Resolve call binds to.
        /// </summary>
        public CallUpStreamBaseBillDataProvider(T input)
        {
            queryParams = input;
        }
        public abstract ICallUpStreamDto Result();
    }
}
