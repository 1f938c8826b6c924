using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniSubcontractMaterial.Domain
{
    /// <summary>
    /// 委外材料期初领域服务 接口
    /// </summary>
    public interface IIniSubcontractMaterialDomainService 
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">委外材料期初实体数据</param>
        /// <param name="rate">单位转换率</param>
        /// <returns>单据处理结果</returns>
        BillHandleResult Save(IniSubcontractMaterialEntity entity, decimal rate);

        /// <summary>
        /// Loads the opening balance for one product and subcontract partner, where BID is the
        /// partner key.
        /// </summary>
        IniSubcontractMaterialOutputEntity LoadBill(int PID, int BID);

    }
}
