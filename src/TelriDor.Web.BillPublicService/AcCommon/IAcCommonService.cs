using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.AcCommon
{
    /// <summary>
    /// Refuses a full edit of a bill that already has a confirmed accounting voucher.
    /// </summary>
    public interface IAcCommonService
    {
        /// <summary>
        /// 验证订单是否可以全面修改
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid">订单id,前端传过来什么就是什么</param>
        /// <param name="billtype">订单类型,前端传过来什么就是什么</param>
        void CheckCredence(long billnumberid, BillType billtype, IDbContext dbContext = null);
    }
}
