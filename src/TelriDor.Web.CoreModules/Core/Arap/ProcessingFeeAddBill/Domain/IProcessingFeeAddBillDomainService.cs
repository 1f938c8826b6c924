using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    /// <summary>
    /// 加工费调增单业务服务
    /// </summary>
    public interface IProcessingFeeAddBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">加工费调增入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(ProcessingFeeAddBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">加工费调增入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(ProcessingFeeAddBillEntity entity);

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>加工费调增出参模型</returns>
        ProcessingFeeAddBillOutputEntity LoadBill(long billNumberID);
    }
}
