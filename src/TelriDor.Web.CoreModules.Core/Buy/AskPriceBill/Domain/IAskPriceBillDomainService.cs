using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    /// <summary>
    /// 询价单业务逻辑处理接口定义
    /// </summary>
    public interface IAskPriceBillDomainService
    {
        /// <summary>
        /// 保存询价单
        /// </summary>
        /// <param name="entity">询价单实体，包含保存需要的数据及状态信息</param>
        /// <returns>保存结果对象</returns>
        BillHandleResult Save(AskPriceBillEntity entity);
    }
}
