using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Produce;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Produce
{
    /// <summary>
    /// Contract for production models, from which a draft production receipt and its details are
    /// derived.
    /// </summary>
    public interface IProduceModelBillDomainService
    {
        /// <summary>
        /// 保存生产模型
        /// </summary>
        /// <param name="combinationProduct">生产模型输入实体</param>
        /// <returns></returns>
        string Save(ProduceModelBillInputEntity combinationProduct);

        /// <summary>
        /// 读取生产模型
        /// </summary>
        /// <param name="produceModelID">生产模型ID</param>
        /// <returns></returns>
        ProduceModelBillOutputEntity LoadBill(int produceModelID);

        /// <summary>
        /// 自动生成单据
        /// </summary>
        /// <param name="entity">生成单据输入实体</param>
        /// <returns></returns>
        string AutoCreateDraft(ProduceModelCreateDraftInputEntity entity);

        /// <summary>
        /// 获取简单生产入库单根据生产模型ID和数量获取详细数据信息
        /// </summary>
        /// <param name="produceModelID">生产模型ID</param>
        /// <param name="scl">数量</param>
        /// <returns></returns>
        List<ProduceModelCreateDraftDetailsInputEntity> GetDetails(int produceModelID, decimal scl);
    }
}
