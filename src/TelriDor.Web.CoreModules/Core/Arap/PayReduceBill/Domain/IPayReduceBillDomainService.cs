using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
    /// <summary>
    /// 付款调减单业务服务接口
    /// </summary>
    public interface IPayReduceBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">付款调减单入参实体</param> 
        /// <returns>作业状态集</returns>
        BillHandleResult Save(PayReduceBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">付款调减单入参实体</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(PayReduceBillEntity entity);

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>付款调减单出参实体</returns>
        PayReduceBillOutputEntity LoadBill(long billNumberID);
    }
}
