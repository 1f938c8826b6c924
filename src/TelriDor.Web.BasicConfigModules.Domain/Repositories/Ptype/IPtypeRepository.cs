/*
 * Product repository over TB_Bas_Ptype. Beyond the generic operations it saves the parts of a
 * product separately: units, assist units, unit translate rates, base unit changes, default stock,
 * preset prices, entry codes, images, files and custom values, each keyed by the entity or a pid.
 * Three check methods cover units, entry codes and stock. Three BatchStart methods each return a
 * string to int dictionary built from one product entity.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Ptype
{ 
    /// <summary>
    /// 产品数据仓储接口
    /// </summary>
    public interface IPtypeRepository : IRepository<TB_Bas_Ptype>
    {
        void SaveUnit(List<PTypeUnitEntity> units, int pid, TB_Bas_Ptype entity);
        void CheckUnitExists(TB_Bas_Ptype dto);
        void CheckEntryCodesRepeated(int pid, Dictionary<string, MultCodeEntity> entryCodes);
        void CheckStock(TB_Bas_Ptype dto);

        void InsertCustomValue(CustomValueEntity customValueEntity, int pid);
        void SaveAssistUnit(List<PTypeAssistUnitEntity> assistUnit, int pid);
        void SaveBasicUnitData(TB_Bas_Ptype dto);
        void SaveDefaultStock(TB_Bas_Ptype dto);
        /// <summary>
        /// isAdd defaults to true, so callers that omit it pass true.
        /// </summary>
        void SavePresetPrice(TB_Bas_Ptype entry, bool isAdd = true);
        void SaveEntryCodes(TB_Bas_Ptype dto);
        void SaveImanges(TB_Bas_Ptype dto);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int pid);
        void SaveUnitTranslateRates(TB_Bas_Ptype dto);
        void SaveBasUnitChange(TB_Bas_Ptype dto);

        void UpdAllTBaseUnit(TB_Bas_Ptype dto);
        /// <summary>
        /// 处理编号规则数据
        /// </summary>
        /// <param name="entity">产品实体</param>
        IDictionary<string, int> BatchStartGoodsNumber(TB_Bas_Ptype entity);

        IDictionary<string, int> BatchStartEntryCode(TB_Bas_Ptype entity);
        IDictionary<string, int> BatchStartForceSerial(TB_Bas_Ptype entity);
        void BatchModify(BatchModifyEntity batchModifyEntity);
        void SaveFiles(string guid, int pid);

        void BatchModifyBillBaseUnit(int eid, string ip);
    }
}
