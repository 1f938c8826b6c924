/*
 * Stock repository over TB_Bas_Stock_Entity; on top of the generic operations it inserts and
 * updates custom column values for the id passed as KID.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Stock
{ 
    /// <summary>
    /// 仓库数据仓储接口
    /// </summary>
    public interface IStockRepository : IRepository<TB_Bas_Stock_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int KID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int kID);
}
}
