/*
 * Contract for other-in bills: save, post, load by bill number ID plus an int bill type, and
 * import through a caller-supplied IDbContext. It also pairs AllModifySave, which takes the entity
 * and a database context, with AllModifyPass.
 */
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
	public interface IOtherInBillDomainService
	{
		/// <summary>
		/// 保存
		/// </summary>
		BillHandleResult Save(OtherInBillEntity entity);

		/// <summary>
		/// 过账
		/// </summary>
		BillHandleResult Pass(OtherInBillEntity entity);

                
        /// <summary>
        /// 单据初始化
        /// </summary>
        OtherInBillOutputEntity LoadBill(long billNumberID, int billType);
        
        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, OtherInBillEntity entity);

        //一键修改保存
        BillHandleResult AllModifySave(OtherInBillEntity entity, IDbContext db);
        /// <summary>
        /// Takes no arguments, so whatever it posts comes from state held by the implementing
        /// service rather than from the call itself.
        /// </summary>
        BillHandleResult AllModifyPass();
    }
}
