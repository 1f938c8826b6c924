using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
	/// <summary>
	/// 领料退料接口
	/// </summary>
	public interface ISelfMadeMaterialBackDoMainService : ISaveBillDomainProvider<Bill_SelfMadeMaterialBackIndex_Entity>
	{
		/// <summary>
		/// 装载生产任务单
		/// </summary>
		/// <param name="context"></param>
		/// <param name="BillNumberID"></param>
		/// <returns></returns>
		SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID);

		/// <summary>
		/// 检查自制品相关数据
		/// </summary>
		/// <param name="db"></param>
		/// <param name="entity"></param>
		void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);

		/// <summary>
		/// 回写生产任务单领料累计退料数量
		/// </summary>
		/// <param name="db"></param>
		/// <param name="input"></param>
		void Post_Write_TaskMaterialQtyBillDataHandle(IDbContext db, PassBillIndexEntity input);
	}
}
