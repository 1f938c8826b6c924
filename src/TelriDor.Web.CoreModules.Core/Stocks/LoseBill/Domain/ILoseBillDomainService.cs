using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 流损业务逻辑方法接口
    /// </summary>
    public interface ILoseBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">保存时后台接收的实体</param>
        /// <returns>单据保存相关信息实体</returns>
        BillHandleResult Save(LoseBillEntity entity);

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="entity">保存时后台接收的实体</param>
        /// <returns>单据保存相关信息实体</returns>
        BillHandleResult Pass(LoseBillEntity entity);

        /// <summary>
        /// 单据加载
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns>单据输出实体</returns>
        LoseBillOutputEntity LoadBill(long billNumberID);
    }
}
