/*
 * Contract for bank record changes: insert, update by primary key and delete by primary key, each
 * taking its own dto type from the Bank.Dtos namespace and returning an int.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Bank.Services
{
	public interface IBankService
	{

		/// <summary>
		/// 添加对象
		/// </summary>
		/// <returns></returns>		
		int Insert(TelriDor.Web.BasicConfigModules.Base.Bank.Dtos.BankCreationDto dto);


		/// <summary>
		/// 根据主键Id 修改对象
		/// </summary>
		/// <returns></returns>		
		int Update(TelriDor.Web.BasicConfigModules.Base.Bank.Dtos.BankModifycationDto dto);


		/// <summary>
		/// 根据主键 Id 删除对象
		/// </summary>
		/// <returns></returns>		
		int Delete(TelriDor.Web.BasicConfigModules.Base.Bank.Dtos.BankDeletionDto dto);

	}
}
