using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    /// <summary>
    /// 付款调增单业务服务接口
    /// </summary>
    public interface IPayAddBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">付款调增单入参实体</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(PayAddBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">付款调增单入参实体</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(PayAddBillEntity entity);

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据Id值</param>
        /// <returns>付款调增单出参实体</returns>
        PayAddBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// Saves and approves in one call, sharing the caller's database context.
        /// </summary>
        BillHandleResult SaveAndPass(IDbContext dbContext, PayAddBillEntity entity);
    }
}
