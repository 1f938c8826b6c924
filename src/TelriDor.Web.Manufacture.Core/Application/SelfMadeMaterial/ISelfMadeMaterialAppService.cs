using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// 自制领料单 提供程序
    /// </summary>
    public interface ISelfMadeMaterialAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeMaterialBillIndexDto>, ILoadBillAppProvider<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeMeterialBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeMaterialBillIndexDto>
    {
        /// <summary>
        /// 批量任务单生成领料单
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="eid"></param>
        /// <param name="billOperationType"></param>
        /// <param name="isPass"></param>
        /// <returns></returns>
        List<BillBatchHandleResult> BatchTaskBillToMaterialBill(List<SelfMadeMaterialBillIndexDto> inputs, int eid, BillOperationType billOperationType, bool isPass = false);

        /// <summary>
        /// 列表导单 自制任务单生成自制领料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="CargoId"></param>
        /// <returns></returns>
        SelfMadeMeterialBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string orderID,int Kid,int CargoId);

        /// <summary>
        /// 所有单据加载表头数据(获取单据 BillType 通过单据编码billNumberId)
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        SelfMadeMeterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);
      

        /// <summary>
        /// 同一个工序的多个工作中心的流程卡生成一个自制领料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeMeterialBillIndex_LoadBillDto GenSelfMadeMaterialBill(long billnumberID);

        /// <summary>
        /// 获取单据编号 供HTML端js获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity entity);

        /// <summary>
        /// Runs inside the caller's database context, so its writes share that context's
        /// transaction and commit state rather than opening their own.
        /// </summary>
        void GenerateProcedureMaterial(SelfMadeMaterialBillIndexDto dto, IDbContext db);
    }
}
