using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill
{
    /// <summary>
    /// 销售换货单接口
    /// </summary>
    public interface ISaleGoodsExchangeBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<SaleGoodsExchangeBillInput>, IPassBillCoreAppProvider<SaleGoodsExchangeBillInput>, IBillAuditingAppService<SaleGoodsExchangeBillInput>
    {
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        SaleGoodsExchangeBillOutput LoadBill(long billNumberID);

        /// <summary>
        /// 冲红操作
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        BillResultOutput RedWord(CommonModules.PageParam.Selectors.BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);
    }
}
