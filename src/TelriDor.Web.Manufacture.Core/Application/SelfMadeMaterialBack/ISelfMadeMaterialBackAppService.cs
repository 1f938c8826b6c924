/*
 * Defines the contract for a material-return bill service by inheriting the generic pass, save,
 * load, new-bill and audit provider interfaces, typed to SelfMadeMaterialBackBillIndexDto for
 * input and SelfMadeMaterialBackBillIndex_LoadBillDto for loaded bills. It adds loading from task
 * bills by string ids, bill-code lookup, generation from one bill number id, and batch handling.
 * GenerateProcedureMaterial, GetBillCode and BatchTaskBillToMaterialBill match
 * ISelfMadeMaterialAppService apart from the DTO type.
 */
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
    /// <summary>
    /// 自制生产领料退料单 提供程序
    /// </summary>
    public interface ISelfMadeMaterialBackAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeMaterialBackBillIndexDto>, ILoadBillAppProvider<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeMaterialBackBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeMaterialBackBillIndexDto>
    {
        /// <summary>
        /// 根据加载自制领料退料单过程详细表的数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, int Kid, int CargoId);

        /// <summary>
        /// 获取单据编号 供HTML端js获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity entity);

        /// <summary>
        /// Takes the database context from the caller instead of returning data, so it can run
        /// inside work the caller already has open; with a void return, its outcome shows only
        /// through the dto, the context or an exception.
        /// </summary>
        void GenerateProcedureMaterial(SelfMadeMaterialBackBillIndexDto dto, IDbContext db);
        
        /// <summary>
        /// 同一个工序的多个工作中心的流程卡生成一个自制领料退料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeMaterialBackBillIndex_LoadBillDto GenSelfMadeMaterialBackBill(long billnumberID);

        /// <summary>
        /// Callers that omit isPass pass false; the result is a list of BillBatchHandleResult,
        /// while the pick-up and QC services' GenerateBill return a single one.
        /// </summary>
        List<BillBatchHandleResult> BatchTaskBillToMaterialBill(List<SelfMadeMaterialBackBillIndexDto> inputs, int eid, BillOperationType billOperationType, bool isPass = false);
    }
}
