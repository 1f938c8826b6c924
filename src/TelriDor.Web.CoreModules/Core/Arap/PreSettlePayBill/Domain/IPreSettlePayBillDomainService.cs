using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// 预付单业务服务接口
    /// </summary>
    public interface IPreSettlePayBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">预付单入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(PreSettlePayBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">预付单入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(PreSettlePayBillEntity entity);
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>预付单出参模型</returns>
        PreSettlePayBillOutputEntity LoadBill(long billNumberID);
    }
}
