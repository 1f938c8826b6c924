using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using TelriDor.Web.Models;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制生产任务单 提供程序
    /// </summary>
    public partial interface ISelfMadeTaskAppService : ISaveBillAppProvider<SelfMadeTaskOrderIndex_SaveDto>, ILoadBillAppProvider<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>
    {
        /// <summary>
        /// 自制生产任务单根据生产计划单生成任务单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID,int IfGetLastMatr);

        /// <summary>
        /// 根据任务单生成自制任务单表头
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadTaskBill(long billnumberID, string DetailID,bool IfGetLastMatr);

        /// <summary>
        /// 根据订单加载自制生产任务单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SelfMadeTaskOrderIndex_LoadBillDto LoadOrderBill(long billnumberID,string DetailID,int IfGetLastMatr);

        /// <summary>
        /// 抢单生成加工管理单功能
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        ResultInfo ImportBill(IDbContext dbContext, SelfMadeTaskOrderIndex_SaveDto bill);

        /// <summary>
        /// 自制任务单生成自制派工单
        /// </summary>
        /// <param name="billnumberID">任务单编号</param>
        /// <param name="IfAudit">是否审核,1为直接审核 0为暂存</param>
        /// <param name="IfReport">是否生成报表</param>
        /// <returns></returns>
        BillResultOutput GenerateSelfMadeDispatchBill(long billnumberID, int IfAudit = 0, bool IfReport = false);

        /// <summary>
        /// 自制生产单生成完工单
        /// </summary>
        /// <param name="billnumberID">自制生产单编号</param>
        /// <param name="IfReport">是否生成报表</param>
        /// <returns></returns>
        BillResultOutput GenerateSelfMadeTicketBill(long billnumberID, bool IfReport = false);

        /// <summary>
        /// 自制任务单关闭检查是否生成了自制入库单
        /// </summary>
        /// <param name="billnumberID"></param>
        ResultOutput CheckGenSelfMadeTicketBill(long billnumberID);

        /// <summary>
        /// 自制任务关闭进行检查，是否生成了自制领料付料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenSelfMadePQSendBill(long billnumberID);

        /// <summary>
        /// Each CheckGen method reports, for one task bill, whether bills of the named kind were
        /// already generated from it, so a close can be refused.
        /// </summary>
        ResultOutput CheckGenSelfMadeReceiveBill(long billnumberID);
        ResultOutput CheckGenSelfMadeDispatchBill(long billnumberID);
        ResultOutput CheckGenSelfMadeMaterialBill(long billnumberID);
        ResultOutput CheckGenSelfMadeMaterialBackBill(long billnumberID);

    }
}
