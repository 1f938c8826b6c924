/*
 * Stateless domain service for production tickets that runs database work on a context the caller
 * supplies and owns. Three loaders read source rows from task, dispatch or hand-over bills and
 * wrap them in a ticket DTO; only the task loader fills header fields. Before auditing, a guard
 * throws when a ticket's rows are already claimed. After a passed audit, a status sync procedure
 * writes report progress back.
 */
using System;

using System.Linq;
using System.Collections.Generic;
using Galbenia.Dependency;

using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Data;
using Dapper;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex
{
    /// <summary>
    /// 自制生产工票
    /// </summary>
    public class SelfMadeTicketDomainService : Core.Domain.IDomainService
    {
        /// <summary>
        /// 自制生产工票基础类
        /// </summary>
        public SelfMadeTicketDomainService()
        {
        }
        /// <summary>
        /// 导入生产任务单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="ids"></param>
        /// <param name="productdetailids"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(TelriDor.DbConnection.IDbContextExtend dbContext, string ids, string productdetailids)
        {
            // Both ID lists go to the query as comma-separated strings; an empty string is
            // allowed.
            var sqlParas = new TelriDor.DbConnection.SqlDbParameters();
            sqlParas.Add("@IDs", ids);
            sqlParas.Add("@ProductDetailID", productdetailids);

            var details = dbContext.Query<SelfMadeTicketBillDetail_LoadBillDto>("Web_SelfMadeTicketDetailsQuery_Task", sqlParas);
            // With no bill IDs the audit lookup is skipped and 0 is used; otherwise the scalar
            // counts audit state across the task bills.
            int ifAudit = ids == "" ? 0 : dbContext.ExecuteScalar<int>("Gp_Bill_Handle_IfAudit", new { BillNumberIDs = ids, BillType = BillTicketConsts.VchType_SelfMadeTask });

            var dto = new SelfMadeTicketBillIndex_LoadBillDto();

            dto.details = details.ToList();
            // Guards the DTO so callers can read details.Count without a null check.
            if (dto.details == null) dto.details = new List<SelfMadeTicketBillDetail_LoadBillDto>();
            // Header employee and department are filled only for a non-empty ID string with at
            // least one row; otherwise they keep default values.
            if (ids != "" && dto.details.Count > 0)
            {
                // The header employee and department are taken from the first row, when one is
                // returned.
                dto.EID = dto.details[0].EID;
                dto.EFullName = dto.details[0].EFullName;
                dto.DID = dto.details[0].DID;
                dto.DFullName = dto.details[0].DFullName;
                dto.Explain = ifAudit > 0 ? "" : "";
            }
            return dto;
        }
        /// <summary>
        /// 导入生产派工单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="procedureFlowIds"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(TelriDor.DbConnection.IDbContextExtend dbContext, long billnumberid, BillType billType,string procedureFlowIds)
        {
            // The dispatch query takes the bill number, its int type and the procedure-flow ID
            // string; no header fields are set from the result.
            var sqlParas = new TelriDor.DbConnection.SqlDbParameters();
            sqlParas.Add("@BillNumberId", billnumberid);
            sqlParas.Add("@BillType", (int)billType);
            sqlParas.Add("@ProcedureFlowIds", procedureFlowIds);

            var details = dbContext.Query<SelfMadeTicketBillDetail_LoadBillDto>("Web_MF_Ticket_Dispatch_Allocation", sqlParas);


            var dto = new SelfMadeTicketBillIndex_LoadBillDto();

            dto.details = details.ToList();

            return dto;
        }
        /// <summary>
        /// 导入生产交接单
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="Ids"></param>
        /// <param name="introducemode"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(TelriDor.DbConnection.IDbContextExtend dbContext, long billnumberid, BillType billType, string Ids,int introducemode)
        {
            // The hand-over query also passes the introduce mode unchanged; callers read
            // everything from the returned details.
            var sqlParas = new TelriDor.DbConnection.SqlDbParameters();
            sqlParas.Add("@BillNumberId", billnumberid);
            sqlParas.Add("@BillType", (int)billType);
            sqlParas.Add("@Ids", Ids);
            sqlParas.Add("@IntroduceMode", introducemode);

            var details = dbContext.Query<SelfMadeTicketBillDetail_LoadBillDto>("Web_MF_Ticket_HandOver_Allocation", sqlParas);


            var dto = new SelfMadeTicketBillIndex_LoadBillDto();

            dto.details = details.ToList();

            return dto;
        }

        #region 工艺流程、成品物料单据保存时，需要反写工票的已报数量
        /// <summary>
        /// 判断下单据是否已经被领用，不允许保存
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="dbContext"></param>
        public void UpdateIfExistAuditProcess(long billnumberid, int billType, AuditProcessState state, TelriDor.DbConnection.IDbContext dbContext)
        {

            // Counts this bill's detail rows whose handle function returns the bill type; with the
            // ticket's own type passed in, any match counts as claimed.
            var row = dbContext.ExecuteScalar<Int32>(" SELECT COUNT(ID) FROM [ManufactureBill_SelfMadeTicketDetails] WHERE dbo.[Proc_Bill_SelFMadeTicketHandle_Exist](ID)=@BillType AND BillNumberID=@BillNumberID "
                , new { BillNumberID = billnumberid, BillType = (int)billType });
            // A single matching row is enough to throw, and the state argument does not affect the
            // result.
            if (row > 0)
            {
                throw new Exception("当前单据的行已经被领用或者已经生成生产汇报，无法再次生成报工单！");
            }
        }

        /// <summary>
        /// 单据提交后，对生产单据进行报工进度的反写
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="dbContext"></param>
        public void WriteBackReportQty(long billnumberid, int billType, TelriDor.DbConnection.IDbContext dbContext)
        {
            // Runs the status sync stored procedure for this bill and type on the caller's
            // context.
            dbContext.Execute("Proc_Status_Sync_Status", new { BillNumberID = billnumberid, BillType = billType }, commandType: CommandType.StoredProcedure);
        }
        #endregion
    }

}
