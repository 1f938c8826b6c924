/*
 * Validates a self-made receive bill against the dispatch bills its product rows were drawn from,
 * before the bill may pass. It reads the bill's product rows and keeps those with a procedure type
 * above 1 that come from a self-made dispatch bill. It then loads the matching dispatch rows in
 * the caller's transaction and runs four checks in order. The first check that fails writes a
 * message naming the bill code into msg and returns true. False means every check passed or no row
 * qualified.
 */
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {
        /// <summary>
        /// Returns true when the bill must be blocked. msg is only assigned on that path, and every
        /// query runs inside dbContext.Transaction.
        /// </summary>
        private bool CheckReceiveProcessBillPass(IDbContext dbContext, long billID, BillType billtype, string billcode, ref string msg)
        {
            var dispatchBills = dbContext.Query(@"select * from Bill_SelfMadeReceiveBill_Product where billnumberid=@billnumberid and billtype=@billtype",
                new
                {
                    billnumberid = billID,
                    billtype = billtype
                }, dbContext.Transaction);

            // This is a deferred query, so each check below enumerates it again, always over the
            // rows already held in dispatchBills.
            var lastProcedure = dispatchBills.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt());
            if (lastProcedure.Any())
            {
                var fromBillNumberIds = dispatchBills.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).Select(a => a.FromBillNumberID);
                var fromBillIds = dispatchBills.Where(a => a.ProcedureType > 1 && a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).Select(a => a.FromBillID);
                // LastFlowQty is the handover quantity minus the normal quantity already received.
                // For example, HandOverQty 80 and ReceiveNormalQty 50 leave 30. Both ID sets are
                // sent as comma-joined strings and split back inside SQL.
                var dispatchBillDetails = dbContext.Query(@"SELECT ID,Qty,ReceiveQty,HandOverQty-ReceiveNormalQty LastFlowQty,SumScrapQty FROM dbo.Bill_SelfMadeDispatchBill WHERE BillNumberId in (select a from dbo.f_split(@BillNumberIds,',')) AND BillType=@BillType AND ID in (select a from dbo.f_split(@IDs,','))",
    new
{
    BillNumberIds = string.Join(",", fromBillNumberIds),
    BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE,
    IDs = string.Join(",", fromBillIds)
}, dbContext.Transaction);
                // This over-completion check is skipped entirely when AllowOverCompletion is set.
                // Type-3 rows are grouped per source bill, source row and PID, and each group's
                // Qty total is compared with the dispatch row's Qty minus ReceiveQty. With Qty 100
                // and ReceiveQty 70, a group total of 40 exceeds 30 and blocks the bill.
                if (lastProcedure.Where(a => a.ProcedureType == 3 && !UserConfigSetting.AllowOverCompletion)
    .GroupBy(a => new { FromBillNumberID = a.FromBillNumberID, FromBillType = a.FromBillType, FromBillID = a.FromBillID, PID = a.PID }, a => a)
    .Where(a => dispatchBillDetails.Any(b => a.Sum(c => (decimal)c.Qty) > b.Qty - b.ReceiveQty && a.Key.FromBillID == b.ID))
    .FirstOrDefault() != null)
                {
                    msg = string.Format("单据【{0}】累计完工验收数量超过派工单的数量，请确认后重试！", billcode);
                    return true;
                }
                // Finish types 0 and 1 are summed together per group, so their combined total may
                // not exceed that dispatch row's LastFlowQty.
                if (lastProcedure.Where(a => a.ProcedureType == 2 && (a.FinishType == 0 || a.FinishType == 1))
    .GroupBy(a => new { FromBillNumberID = a.FromBillNumberID, FromBillType = a.FromBillType, FromBillID = a.FromBillID, PID = a.PID }, a => a)
    .Where(a => dispatchBillDetails.Any(b => a.Sum(c => (decimal)c.Qty) > b.LastFlowQty && a.Key.FromBillID == b.ID))
    .FirstOrDefault() != null)
                {
                    msg = string.Format("单据【{0}】完工验收单验收正品、次品数合计不能超过最后一道工序移交数量！", billcode);
                    return true;
                }
                // Finish type 2 totals are limited separately, by the dispatch row's SumScrapQty.
                if (lastProcedure.Where(a => a.ProcedureType == 2 && a.FinishType == 2).GroupBy(a => new
{
    FromBillNumberID = a.FromBillNumberID,
    FromBillType = a.FromBillType,
    FromBillID = a.FromBillID,
    PID = a.PID
}, a => a).Where(a => dispatchBillDetails.Any(b => a.Sum(c => (decimal)c.Qty) > b.SumScrapQty && a.Key.FromBillID == b.ID))
.FirstOrDefault() != null)
                {
                    msg = string.Format("单据【{0}】完工验收单验收废品数合计不能超过所有工序工废+料废数量合计！", billcode);
                    return true;
                }

                //检查有未完工关闭引用的派工单在制品加工没有被移动到检验的情况
                var unclopersurDispatchBillProducts1 = dbContext.Query(@"SELECT detail.ID FROM dbo.Bill_SelfMadeDispatchBill_ProcedureFlow flow 
                                            inner join Bill_SelfMadeDispatchBill detail on flow.billnumberid=detail.billnumberid and flow.billtype=detail.billtype and flow.RelativeProductRowID=detail.RelativeProductRowID
                                            WHERE flow.BillNumberId in (select a from dbo.f_split(@BillNumberIds,',')) AND flow.BillType=@BillType and  (flow.handoverqty+flow.materialscrapqty+flow.selfmadescrapqty) = 0",
                                           new { BillNumberIds = string.Join(",", fromBillNumberIds), BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE }, dbContext.Transaction);
                // The flow query matches on source bill numbers only. A type-2 row fails if its
                // source dispatch row has any flow step where handover plus both scrap quantities
                // sum to zero. The message uses the first such row's source bill code and product
                // name.
                var unclopersurDispatchBillProduct1 = lastProcedure.Where(a => a.ProcedureType == 2).FirstOrDefault(a => unclopersurDispatchBillProducts1.Any(b => a.FromBillID == b.ID));
                if (unclopersurDispatchBillProduct1 != null)
                {
                    msg = string.Format("单据【{0}】引用的派工单【{1}】产成品【{2}】存在未交接加工工序，不允许完工验收，请确认后重试！", billcode, unclopersurDispatchBillProduct1.FromBillCode, unclopersurDispatchBillProduct1.FullName);
                    return true;
                }

            }
            // Reached when no row references a dispatch bill with procedure type above 1, or when
            // all four checks passed.
            return false;
        }
    }
}
