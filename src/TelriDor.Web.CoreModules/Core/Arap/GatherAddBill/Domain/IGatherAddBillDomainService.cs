using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain
{
    /// <summary>
    /// 收款调增单业务服务接口
    /// </summary>
    public interface IGatherAddBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">收款调增单入参模型</param>
        /// <returns>作业状态集</returns>
        BillHandleResult Save(GatherAddBillEntity entity);

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="entity">收款调增单入参模型</param>
        /// <returns>审核状态集</returns>
        BillHandleResult Pass(GatherAddBillEntity entity);

        /// <summary>
        /// 加载单据对象
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns>收款调增单出参模型</returns>
        GatherAddBillOutputEntity LoadBill(long billNumberID);

        /// <summary>
        /// Saves and approves in one call within the caller's database context, so both steps share
        /// the caller's transaction scope.
        /// </summary>
        BillHandleResult SaveAndPass(IDbContext dbContext, GatherAddBillEntity entity);
    }
}
