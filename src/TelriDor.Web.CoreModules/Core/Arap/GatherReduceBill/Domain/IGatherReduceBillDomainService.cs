using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain
{
    /// <summary>
    /// 收款调减单业务服务
    /// </summary>
    public interface IGatherReduceBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">收款调减单入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(GatherReduceBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">收款调减单入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(GatherReduceBillEntity entity);
        
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>收款调减单出参模型</returns>
        GatherReduceBillOutputEntity LoadBill(long billNumberID);
    }
}
