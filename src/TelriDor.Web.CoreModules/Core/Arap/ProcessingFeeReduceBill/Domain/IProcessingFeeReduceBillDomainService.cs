using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    /// <summary>
    /// 加工费调减单业务服务
    /// </summary>
    public interface IProcessingFeeReduceBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">加工费调减入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(ProcessingFeeReduceBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">加工费调减入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(ProcessingFeeReduceBillEntity entity);

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>加工费调减出参模型</returns>
        ProcessingFeeReduceBillOutputEntity LoadBill(long billNumberID);
    }
}
