using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain
{
    /// <summary>
    /// 库房期初领域服务 接口
    /// </summary>
   public interface IIniStockDomainService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">库房期初</param>
        /// <param name="rate">单位转换率</param>
        /// <returns>单据处理结果</returns>
        BillHandleResult Save(IniStockEntity entity, decimal rate);

        /// <summary>
        /// Loads the opening balance for one product and storeroom, where KID is the storeroom key.
        /// </summary>
        IniStockOutputEntity LoadBill(int PID, int KID);
    }
}
