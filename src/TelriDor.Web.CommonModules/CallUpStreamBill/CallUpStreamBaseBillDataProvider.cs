using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Galbenia.Dependency;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// 源单需配置
    /// input:query;
    /// bill数据基類
    /// </summary>
    public abstract partial class CallUpStreamBaseBillDataProvider<T> : ICallUpStreamBillDataProvider, ITransientDependency where T : ICallUpSourceBillInput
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

        /// <summary>
        /// Binds a called-up detail row's user-defined fields from the saved row of the source bill
        /// line it came from (its source bill number and line id); without one it keeps its values.
        /// </summary>
        protected void SetUserDefineDetailsDataBinder<TDetail>(IList<BillUserDefineEntity> getDetails, TDetail item, long oldBillNumberId, int oldBillId) where TDetail : IBillUserDefineDetailsAgreeOn
        {
            var row = getDetails?.FirstOrDefault(r => r.BillNumberId == oldBillNumberId && r.Id == oldBillId);
            if (row != null)
                new QueryBillUserDefineDataProvider().SetUserDefineDetailsDataBinder(getDetails, item, 0, row);
        }
    }
}
