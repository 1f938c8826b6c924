using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill
{
    /// <summary>
    /// 报损单接口
    /// </summary>
    public interface ILoseBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<LoseBillInput>, IPassBillCoreAppProvider<LoseBillInput>, IBillAuditingAppService<LoseBillInput>
    {
        #region 方法
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        LoseBillOutput LoadBill(long billNumberID);
        #endregion
    }
}
