using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill
{
    /// <summary>
    /// 调货申请单接口
    /// </summary>
    public interface IAllotApplyBillAppService : IBillBaseAppService
        , ISaveBillCoreAppProvider<AllotApplyBillInput>
        , IPassBillCoreAppProvider<AllotApplyBillInput>
        , IBillAuditingAppService<AllotApplyBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        AllotApplyBillOutput LoadBill(long billnumberid);

        /// <summary>
        /// 获取订货单信息（销售直接要货）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        AllotApplyBillWithOrderBillDto LoadOrderBill(OrderBillInputDto dto);
    }
}
