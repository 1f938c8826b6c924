using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo
{
    /// <summary>
    /// 阶梯价格接口
    /// </summary>
    public interface IComplexRuleForPriceDomainService
    {
        /// <summary>
        /// 根据ID 加载对应数据
        /// </summary>
        /// <param name="promoruleid">价格方案主ID</param>
        /// <returns></returns>
        ComplexRuleForPriceEntity LoadBill(long promoruleid);

        /// <summary>
        /// 非草稿价格方案删除
        /// </summary>
        /// <param name="promoruleid">价格方案主ID</param>
        /// <returns></returns>
        int Delete(int promoruleid);

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input">阶梯价格信息</param>
        /// <returns></returns>
        BillHandleResult Save(ComplexRuleForPriceEntity input);

        /// <summary>
        /// 保存阶梯
        /// </summary>
        /// <param name="input">阶梯价格方案主表信息</param>
        /// <returns></returns>
        BillHandleResult Update(ComplexRuleForPriceEntity input);

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input">价格方案主ID</param>
        /// <returns></returns>
        int Vaild(int input);

        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="input">价格方案主ID</param>
        /// <returns></returns>
        int Vitiat(int input);
    }

    /// <summary>
    /// Contract for loading, saving and passing a price bill built from base data, separate from
    /// the tiered rule contract above.
    /// </summary>
    public interface IPriceBaseDataDomainService
    {
        /// <summary>
        /// Takes a load entity rather than a bare id, so the caller supplies whatever criteria
        /// select the bill.
        /// </summary>
        PriceBillEntity LoadBill(LoadBillEntity promoruleid);

        /// <summary>
        /// Returns a bill handle result so callers can read the outcome of the save instead of a
        /// row count.
        /// </summary>
        BillHandleResult Save(PriceBillEntity input);
    }
}
