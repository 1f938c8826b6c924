/*
 * Declares the purchase request service. Its save and auditing contracts are closed over
 * BuyRequestBillInput, and it does not inherit IBillBaseAppService. It adds loading by number ID,
 * building a request from an order input, and a generic detail write.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill
{
    /// <summary>
    /// 采购请购单服务接口
    /// </summary>
    public interface IBuyRequestBillAppService :
        ISaveBillAppProvider<Dtos.BuyRequestBillInput>,
        IBillAuditingAppService<Dtos.BuyRequestBillInput>
    {
        /// <summary>
        /// Generic over the entity type. The caller supplies the IDbContext that the write goes
        /// through.
        /// </summary>
        void WriteDetail<T>(IDbContext dbContext, T entity);

        /// <summary>
        ///加载指定单据保存用的HashObject
        /// </summary>
        /// <param name="billNumberID">单据内码</param>
        /// <returns></returns>
        Dtos.BuyRequestBillOutput LoadBill(long billNumberID);


        /// <summary>
        /// 采购订单生成采购请购单（补货）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        BuyRequestBillWithOrderBillDto LoadOrderBill(BuyBill.Dtos.OrderBillInputDto input);
    }
}
