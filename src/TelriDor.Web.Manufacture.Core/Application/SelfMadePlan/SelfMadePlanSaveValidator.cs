/*
 * Checks, before a self-made plan order is saved, that the stored bill still matches the state the
 * caller loaded. The caller builds it with an open IDbContext and the order input, then calls
 * Execute. Problems are raised as BillHandleResultException state errors instead of being
 * returned.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    public class SelfMadePlanSaveValidator
    {
        private readonly IDbContext db;
        private readonly SelfMadePlanOrderIndexDto args;

        public SelfMadePlanSaveValidator(IDbContext db, SelfMadePlanOrderIndexDto input)
        {
            this.db = db;
            args = input;
        }
        /// <summary>
        /// Null input is rejected first, and the status check runs only through this public entry.
        /// </summary>
        public void Execute()
        {
            if (args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            CheckStatus();
        }

        private void CheckBillDate()
        {
            if (Config.UserConfigSetting.PassOneDay)
            {
                if (DateTime.Parse(args.BillDate) != DateTime.Now.Date)
                {
                    BillHandleResultException.ThrowError("录单日期必须与当前日期一致，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// New bills (BillNumberID 0 or less) are skipped. Otherwise the row is read inside
        /// db.Transaction, so the read takes part in the caller's transaction. The checks then run
        /// in this order: missing row, already audited (ifaudit 1), whole-bill stop, and finally a
        /// mismatch of the done, reference and MRP-reference flags.
        /// </summary>
        void CheckStatus()
        {
            // 非保存
            if (args.BillNumberID <= 0)
            {
                return;
            }
            string selectSql =
                "SELECT isstop,ifaudit,isdone,isbillrefer,ismrprefer FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            var parameter = new SqlDbParameters();
            parameter.Add("@billnumberID", args.BillNumberID);
            parameter.Add("@billtype", args.BillType.ToInt());
            var dbValue = db.SelectFirstRow(selectSql, parameter, db.Transaction);
            if (dbValue == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");
            }

            if (dbValue.GetValue<int>("ifaudit") == 1)
            {
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            }
            if (dbValue.GetValue<bool>("isstop"))
            {
                BillHandleResultException.ThrowStateError(
                    "该单据已整单中止，不允许执行保存或审核操作！");
            }

            // Each flag is read with false as its fallback and then compared with the value the
            // caller loaded, so a change in any one of the three since loading raises the state
            // error.
            var isdone = dbValue.GetValue("isdone", false);
            var isbillrefer = dbValue.GetValue("isbillrefer", false);
            var ismrprefer = dbValue.GetValue("ismrprefer", false);
            if (args.IsDone != isdone || args.IsBillRefer != isbillrefer || args.IsMRPRefer != ismrprefer)
            {        //加载单据时已完成数量为0 直接删除最后一条数据会无法判断是否已完成
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }            
        }
    }
}
