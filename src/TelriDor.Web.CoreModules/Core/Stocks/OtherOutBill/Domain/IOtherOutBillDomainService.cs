/*
 * Contract for other-out bills: save, post, load by bill number ID plus an int bill type, and
 * import through a caller-supplied IDbContext, along with an AllModifySave and AllModifyPass pair.
 */
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
	public interface IOtherOutBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(OtherOutBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(OtherOutBillEntity entity);

                
        /// <summary>
        /// 单据初始化
        /// </summary>
        OtherOutBillOutputEntity LoadBill(long billNumberID, int billType);
        
        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, OtherOutBillEntity entity);
        /// <summary>
        /// Receives both the bill and the IDbContext to save it through.
        /// </summary>
        BillHandleResult AllModifySave(OtherOutBillEntity entity, IDbContext db);
        /// <summary>
        /// Has no parameters, so it relies on state the implementing service holds rather than on
        /// anything passed in.
        /// </summary>
        BillHandleResult AllModifyPass();
    }
}
