/*
 * Checks, before a self-made order is saved, that the state loaded by the client still matches the
 * database. Execute first rejects a null input, then runs CheckStatus, which reads the header
 * row's flags and then each product row's reference flags. An audit, a stop or any differing flag
 * reports a state error through BillHandleResultException. Each instance holds one context and one
 * input for a single check.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public class SelfMadeTaskSaveValidator
    {
        private IDbContext db;
        private SelfMadeTaskOrderIndex_SaveDto args;
        public SelfMadeTaskSaveValidator(IDbContext db, SelfMadeTaskOrderIndex_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }

        public void Execute()
        {
            if (args == null)
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            //校验是否被修改
            CheckStatus();
        }

        /// <summary>
        /// 校验日期
        /// </summary>
        private void CheckBillDate()
        {
            if (UserConfigSetting.PassOneDay)
            {
                if (DateTime.Parse(args.BillDate) != DateTime.Now.Date)
                {
                    BillHandleResultException.ThrowError("录单日期必须与当前日期一致，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 是否做过修改
        /// </summary>
        private void CheckStatus()
        {
            // A BillNumberID of zero or less marks a bill that has not been saved yet, so there is
            // no stored state to compare against.
            if (args.BillNumberID <= 0)
            {
                //新调出单据
                return;
            }
            var sql = @"SELECT isstop,ifaudit,isreceive,isreceiverefer,ismaterialrefer,ismaterialbackrefer,ispqbillrefer,isticketrefer
                           FROM dbo.Bill_SelfMadeOrderIndex 
                           WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            var parm = new SqlDbParameters();
            parm.Add("@billnumberID", args.BillNumberID);
            parm.Add("@billtype", args.BillType.ToInt());
            var dr = db.SelectFirstRow(sql, parm);
            // A bill number and type pair with no header row is reported separately from a changed
            // state.
            if (dr == null)
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");

            // Audit and stop are checked before the flag comparison so each gets its own message.
            // A bill that is both audited and stopped reports the audit first.
            if (dr.GetValue<bool>("ifaudit"))
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            if (dr.GetValue<bool>("isstop"))
                BillHandleResultException.ThrowStateError("该单据已中止，不允许执行保存或审核操作！");

            // Each flag is read with false given as the fallback value.
            var isreceive = dr.GetValue<bool>("isreceive", false);
            var isreceiverefer = dr.GetValue<bool>("isreceiverefer", false);
            var ismaterialrefer = dr.GetValue<bool>("ismaterialrefer", false);
            var ismaterialbackrefer = dr.GetValue<bool>("ismaterialbackrefer", false);
            var ispqbillrefer = dr.GetValue<bool>("ispqbillrefer", false);
            var isticketrefer = dr.GetValue<bool>("isticketrefer", false);
            //调入后单据状态发生改变
            if (args.IsReceive != isreceive ||
                args.IsReceiveRefer != isreceiverefer ||
                args.IsMaterialRefer != ismaterialrefer ||
                args.IsMaterialBackRefer != ismaterialbackrefer ||
                args.IsPQBillRefer != ispqbillrefer ||
                args.IsTicketRefer != isticketrefer)
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }

            // Only the product rows' reference flags are projected. Stored rows are matched to
            // input products by BillNumberID, BillType and ID, so an input product with no stored
            // match does not trigger the error.
            var details = db.Queryable<Bill_SelfMadeTaskBill_Product>().Where(a => a.BillNumberID == args.BillNumberID && a.BillType == args.BillType.ToInt()).Select(a => new { a.BillNumberID, a.BillType, a.ID, a.IsDispatchRefer, a.IsTicketRefer, a.IsPQBillRefer, a.IsReceiveRefer, a.IsMaterialRefer, a.IsMaterialBackRefer }).ToList();
            if (details != null && details.Any() && args.Products.Any(a => details.Any(b => a.BillNumberID == b.BillNumberID && a.BillType == b.BillType && a.ID == b.ID && (a.IsDispatchRefer != b.IsDispatchRefer || a.IsTicketRefer != b.IsTicketRefer || a.IsPQBillRefer != b.IsPQBillRefer || a.IsReceiveRefer != b.IsReceiveRefer || a.IsMaterialRefer != b.IsMaterialRefer || a.IsMaterialBackRefer != b.IsMaterialBackRefer))))
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }
        }
    }
}
