using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill
{
    /// <summary>
    /// 采购换货单服务接口
    /// </summary>
    public interface IBuyGoodsExchangeBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<Dtos.BuyGoodsExchange_SaveBillInput>,
        IPassBillCoreAppProvider<Dtos.BuyGoodsExchange_SaveBillInput>,
        IBillAuditingAppService<Dtos.BuyGoodsExchange_SaveBillInput>
    {
        /// <summary>
        ///加载指定单据保存用的HashObject
        /// </summary>
        /// <param name="billNumberID">单据内码</param>
        /// <returns></returns>
        Dtos.BuyGoodsExchange_LoadBillOutput LoadBill(long billNumberID);


    }
}
