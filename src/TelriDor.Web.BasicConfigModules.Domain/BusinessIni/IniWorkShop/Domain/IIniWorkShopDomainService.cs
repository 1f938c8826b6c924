using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain
{
    /// <summary>
    /// 车间期初领域服务 接口
    /// </summary>
    public interface IIniWorkShopDomainService 
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">车间期初</param>
        /// <param name="rate">单位转换率</param>
        /// <returns>单据处理结果</returns>
        BillHandleResult Save(IniWorkShopEntity entity, decimal rate);

         /// <summary>
         /// Loads the opening balance for one product and workshop.
         /// </summary>
         IniWorkShopOutputEntity LoadBill(int PID,int WID);
    }
}
