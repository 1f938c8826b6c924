using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
    /// <summary>
    /// 预收单业务服务接口
    /// </summary>
    public interface IPreSettleBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">预收单入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(PreSettleBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">预收单入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(PreSettleBillEntity entity);

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>预收单出参模型</returns>
        PreSettleBillOutputEntity LoadBill(long billNumberID);
    }
}
