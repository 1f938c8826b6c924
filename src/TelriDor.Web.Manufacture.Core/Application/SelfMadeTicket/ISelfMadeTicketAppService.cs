/*
 * Declares the contract for the self-made ticket bill service. It joins the shared save, new,
 * load, audit and pass bill providers, typed to the ticket's own DTOs, and adds entry points that
 * build a ticket from other bills. Every Load and Gen method returns
 * SelfMadeTicketBillIndex_LoadBillDto, the same type the load and new providers produce, so a
 * ticket built from a task, dispatch or hand-over bill comes back in the shape of a loaded one.
 */
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket
{
    /// <summary>
    /// The provider interfaces fix the DTO pairing: saving and auditing take
    /// SelfMadeTicketBillIndex_SaveDto, while creating and loading take LoadBillInputDto and return
    /// SelfMadeTicketBillIndex_LoadBillDto.
    /// </summary>
    public interface ISelfMadeTicketAppService
       : ISaveBillAppProvider<SelfMadeTicketBillIndex_SaveDto>,
        INewBillAppProvider<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>,
        ILoadBillAppProvider<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>,
        IAuditBillAppProvider<SelfMadeTicketBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// 加工单生成
        /// </summary>
        /// <param name="billnumberIDs">单据ID集合</param>
        /// <param name="productdetailids">行id</param>
        /// <returns>返回加工单实体</returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs,string productdetailids);

        /// <summary>
        /// 加工单生成
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <param name="procedureFlowIds">行id</param>
        /// <returns>加工单实体</returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(long billnumberid,BillType billType, string procedureFlowIds);
        /// <summary>
        /// 加工单生成
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <param name="procedureFlowIds">行id</param>
        /// <param name="introducemode">引入方式</param>
        /// <returns>加工单实体</returns>
        SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(long billnumberid, BillType billType, string procedureFlowIds, int introducemode);
        /// <summary>
        /// Takes only a source bill id, unlike the two variants below, which also take row ids and
        /// a bill code.
        /// </summary>
        SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBill(long billnumberID);

        /// <summary>
        /// Dispatch variant: the row ids arrive as one string named for procedure flows, matching
        /// the parameter of LoadDispatchBill.
        /// </summary>
        SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBillByDispatch(long billnumberID, string procedureflowids, string billcode);

        /// <summary>
        /// Hand-over variant: carries the same introducemode integer as LoadHandOverBill, with the
        /// detail ids passed as one string.
        /// </summary>
        SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBillByHandOver(long billnumberID, string detailids, string billcode, int introducemode);
        /// <summary>
        /// 获取单据号
        /// </summary>
        /// <param name="code">获取单据号参数</param>
        /// <returns>单据号</returns>
        string GetBillCode(GetBillCodeEntity code);
    }

}
