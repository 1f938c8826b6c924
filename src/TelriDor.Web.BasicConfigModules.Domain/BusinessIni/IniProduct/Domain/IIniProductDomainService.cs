using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain
{
    /// <summary>
    /// 产品期初领域服务 接口
    /// </summary>
    public interface IIniProductDomainService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">产品期初实体数据</param>
        /// <param name="rate">单位转换率</param>
        /// <returns>单据处理结果</returns>
        BillHandleResult Save(IniProductEntity entity, decimal rate);

        /// <summary>
        /// Loads the opening balance for one product and warehouse pair.
        /// </summary>
        IniProductOutputEntity LoadBill(int PID, int WID);

    }
}
