/*
 * Declares the subcontract task order service. Besides base, save, new and load support, it builds
 * task orders from plan, task and order bills and imports a bill through a database context the
 * caller supplies. It also reports whether downstream send-for-inspection, receive, material issue
 * and material return bills exist, and generates send-for-inspection bills in a batch.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.GenBill;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    // 外协加工任务单
    public interface ISubcontractTaskAppService :
        IBillBaseAppService,
        ISaveBillAppProvider<SubcontractTaskOrderIndex_SaveDto>,
        INewBillAppProvider<SubcontractTaskOrderIndex_LoadBillDto, LoadBillInputDto>,
        ILoadBillAppProvider<SubcontractTaskOrderIndex_LoadBillDto,LoadBillInputDto>
    {
        /// <summary>
        /// IfGetLastMatr is an int here and in LoadOrderBill but a bool in LoadTaskBill, so callers
        /// must pass the matching type for each loader.
        /// </summary>
        SubcontractTaskOrderIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID, int IfGetLastMatr);

        SubcontractTaskOrderIndex_LoadBillDto LoadTaskBill(long billnumberID, string DetailID, bool IfGetLastMatr);

        SubcontractTaskOrderIndex_LoadBillDto LoadOrderBill(long billnumberID, string DetailID, int IfGetLastMatr);

        /// <summary>
        /// The caller passes the IDbContext, so the import runs on the context the caller holds and
        /// not on one the service opens.
        /// </summary>
        ResultInfo ImportBill(TelriDor.DbConnection.IDbContext dbContext, SubcontractTaskOrderIndex_SaveDto bill);

        /// <summary>
        /// 是否已生成外协送验单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenSubcontractPQSendBill(long billnumberID);

        // <summary>
        /// 是否已生成外协入库单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenSubcontractReceiveBill(long billnumberID);

        // <summary>
        /// 是否已生成外协领料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenSubcontractMaterialBill(long billnumberID);

        // <summary>
        /// 是否已生成外协退料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        ResultOutput CheckGenSubcontractMaterialBackBill(long billnumberID);

        /// <summary>
        /// Takes one parameter object and returns a list of GenBillOutputPro.
        /// </summary>
        List<GenBillOutputPro> GeneratePQSendBill(SubcontractTaskToSubcontractPQSendParams toPQSendParams);
    }
}
