/*
 * Rejects saving or auditing a self-made dispatch bill whose stored copy has changed since the
 * client loaded it. The constructor captures the database context and the submitted bill, and
 * Execute checks for null input before running CheckStatus. CheckStatus skips new bills, then
 * reads the stored index row for audit, stop and hand-over flags. It then compares the reference
 * flags on the stored detail and procedure-flow rows with the submitted rows. Every mismatch is
 * reported through BillHandleResultException.ThrowStateError with a message asking the user to
 * reload the bill.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Models;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Repository.Entitys;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    /// <summary>
    /// 自产派工发料单保存验证
    /// </summary>
    public class SelfMadeDispatchSaveValidator
    {
        /// <summary>
        /// Database context used by the queries in CheckStatus; set once in the constructor.
        /// </summary>
        IDbContext db;
        SelfMadeDispatchBillIndex_SaveDto args;

        public SelfMadeDispatchSaveValidator( IDbContext db,SelfMadeDispatchBillIndex_SaveDto input)
        {
            this.db = db;
            args = input;
        }

        /// <summary>
        /// 方法入口
        /// </summary>
        public void Execute()
        {
            if(args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            CheckStatus();
        }

        /// <summary>
        /// 保存或审核时，检查调入单据是否过期，即在这个过程中Index表是否已经发生了变动，审核或修改
        /// 同时也检查单据是否已经删除，或者发生删除行，调入单据内容过期的情况
        /// </summary>
        private void CheckStatus()
        {
            // A bill ID of zero or below marks a bill not yet saved, so there is no stored state
            // to compare against.
            if(args.BillNumberID <= 0)
            {
                //初始化单据
                return;
            }
            string sql = $"SELECT isstop,ifaudit,ishandoverrefer FROM dbo.Bill_SelfMadeDispatchIndex WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            var param = new SqlDbParameters()
                .Add("@billnumberID", args.BillNumberID)
                .Add("@billtype", args.BillType.ToInt());
            // A null row means no index row matches this ID and type, for example because the bill
            // was deleted.
            IHashObject indexRow = db.SelectFirstRow(sql, param: param);
            if(indexRow == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");
            }
            var ifaudit = indexRow.GetValue<bool>("ifaudit");
            if(ifaudit)
            {
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            }
            if(indexRow.GetValue<bool>("isstop"))
            {
                BillHandleResultException.ThrowStateError("该单据已中止，不允许执行保存或审核操作！");
            }
            // Falls back to 0 when the column gives no value, so a stored null matches a submitted
            // 0.
            var ishandoverrefer = indexRow.GetValue<int>("ishandoverrefer", 0);
            if(args.IsHandOverRefer != ishandoverrefer)
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }
            // Loads only the keys and the three reference flags of each stored detail row.
            var iniDetails = db.Queryable<Bill_SelfMadeDispatchBill>()
                .Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt())
                .Select(a => new
                {
                    a.BillNumberId, a.BillType, a.ID,
                    a.IsPQBillRefer, a.IsHandOverRefer, a.IsReceiveRefer
                }).ToList();
            // IsPQBillRefer is a bool on the entity but an int on the DTO, so it is compared as 1
            // or 0. For example, stored true against submitted 0 counts as a change.
            if(iniDetails != null && iniDetails.Any())
            {
                //判断明细单行是否发生变化
                var isOk = args.Details.Any(a => iniDetails.Any(b =>
                a.BillNumberID == b.BillNumberId &&
                a.BillType == b.BillType &&
                a.ID == b.ID &&
                (a.IsPQBillRefer != (b.IsPQBillRefer ? 1 : 0) ||
                a.IsHandOverRefer != b.IsHandOverRefer ||
                a.IsReceiveRefer != b.IsReceiveRefer)));
                if(isOk)
                {
                    BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
                }
                //判断是否有删除行
                isOk = iniDetails.Any(t => (t.IsPQBillRefer || t.IsReceiveRefer > 0 || t.IsHandOverRefer > 0) && !args.Details.Exists(a => a.ID == t.ID &&
                    a.BillNumberID == t.BillNumberId && a.BillType == t.BillType));
                // Rejects the bill when a stored row has any reference flag set (for example
                // IsReceiveRefer = 2) and Details has no row with the same ID, BillNumberID and
                // BillType.
                if (isOk)
                {
                    BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
                }
            }
            #region 判断工序单行是否发生变化
            param = new SqlDbParameters()
                .Add("@BillNumberID", args.BillNumberID);
            // Flows are filtered by BillNumberID and the fixed bill type 707, not by
            // args.BillType.
            var iniFlows = db.Query<SelfMadeDispatchBillProcedureFlow_LoadBillDto>("SELECT BillNumberID,BillType,ID,IsTicketRefer From Bill_SelfMadeDispatchBill_ProcedureFlow Where BillNumberID = @BillNumberID AND BillType = 707 ", param);
            if (iniFlows != null && iniFlows.Any())
            {
                // Rejects the bill when a flow row in both sets has a different IsTicketRefer, or
                // when a ticket-referenced stored flow is absent from ProcedureFlows.
                if (args.ProcedureFlows.Any(a => iniFlows.Any(b =>
                a.BillNumberID == b.BillNumberID &&
                a.BillType == b.BillType &&
                a.ID == b.ID && 
                a.IsTicketRefer != b.IsTicketRefer)) ||
                 iniFlows.Any(t=> t.IsTicketRefer && !args.ProcedureFlows.Exists(x => x.ID == t.ID && x.BillNumberID== t.BillNumberID && x.BillType == t.BillType)))
                {
                    BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
                }
             }
            #endregion
        }
    }
}
