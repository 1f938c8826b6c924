/*
 * Defines the contract for the receive bill service, inheriting the pass, save, load, new-bill and
 * audit providers typed to the receive save and load DTOs. Its extra members build a receive bill
 * from task, dispatch or QC bills, generate one from a bill number id, batch-save generated bills,
 * print a batch, look up bill codes and fixed cost. Loader methods take source bill numbers and
 * detail ids as strings, while GenSelfMadeReceiveBill and LoadAllModifyBill use a long bill number
 * id. Batch generation returns GenBillOutputPro lists like the pick-up and dispatch services.
 */
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制领料 提供程序
    /// </summary>
    public partial interface ISelfMadeReceiveAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>, ILoadBillAppProvider<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>
    {
        /// <summary>
        /// 读取任务单相同的任务单编号对应的领料单数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="orderID"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, string ProductDetailID);

        /// <summary>
        /// Same string-id parameter pair as ISelfMadePQSendBillAppService.LoadDispatchBill,
        /// returning the receive load DTO instead.
        /// </summary>
        SelfMadeReceiveBillIndex_LoadBillDto LoadDispatchBill(string billnumberID, string ProductDetailID);

        /// <summary>
        /// maxRelativeId is optional; callers that omit it pass 0, otherwise it matches the
        /// parameter pair of LoadDispatchBill.
        /// </summary>
        SelfMadeReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberID, string ProductDetailID, int maxRelativeId = 0);

        /// <summary>
        /// Returns a decimal for one material pid, separate from any bill loading.
        /// </summary>
        decimal GetFixedCost(int pid);

        /// <summary>
        /// 批量打印自制领料单 根据自制领料单单据编码判断来打印
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        List<SelfMadeReceiveBillIndex_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList);

        /// <summary>
        /// 所有单据加载表头数据(获取单据 BillType 通过单据编码billNumberId)
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);

        /// <summary>
        /// 自制生产通过派工单生成自制领料单 根据派工单显示出自制领料单的数据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto GenSelfMadeReceiveBillByDispatch(string billnumberID, string DetailIDs, string DispatchBillCode);

        /// <summary>
        /// 批量保存生成自制领料单
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        List<GenBillOutputPro> BatchSelfMadeReceiveBillGenerateSave(GenSelfMadeReceiveBillInput dtos);

        /// <summary>
        /// 同一个工序的多个工作中心的流程卡生成一个自制领料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeReceiveBillIndex_LoadBillDto GenSelfMadeReceiveBill(long billnumberID);

        /// <summary>
        /// 获取单据编号 供HTML端js获取单据编号
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        string GetBillCode(GetBillCodeEntity code);


        /// <summary>
        /// Takes the same string bill number id and detail id pair as LoadQCBill but has no
        /// maxRelativeId parameter, so callers cannot pass one here.
        /// </summary>
        SelfMadeReceiveBillIndex_LoadBillDto QCGenReceiveBill(string billnumberID, string ProductDetailID);
    }
}
