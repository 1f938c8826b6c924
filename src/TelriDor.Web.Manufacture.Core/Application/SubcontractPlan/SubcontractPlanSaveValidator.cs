/*
 * Runs server-side state checks before an order index is saved. The caller builds it with a
 * database context and the input DTO, then calls Execute. Execute rejects a null input and runs
 * CheckStatus. CheckStatus reads the stored row inside the current transaction and rejects the
 * save when that row is missing, audited or stopped. It also rejects the save when the client's
 * done, bill-refer or MRP-refer flags no longer match the stored ones.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    /// <summary>
    /// 委外进度单的所有校验校验定义
    /// 服务端校验统一使用该类
    /// </summary>
    public class SubcontractPlanSaveValidator
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="input">参数体</param>
        public SubcontractPlanSaveValidator(IDbContext db, SubcontractPlanOrderIndexDto input)
        {
            // Only references are kept, and no work happens until Execute is called.
            this.db = db;
            args = input;
        }

        private IDbContext db;
        /// <summary>
        /// 参数体
        /// </summary>
        private SubcontractPlanOrderIndexDto args;

        public void Execute()
        {
            // A null input is reported as a state error before CheckStatus would dereference it.
            if (null == this.args)
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");

            CheckStatus();
        }
        /// <summary>
        /// 录单日期限制
        /// </summary>
        private void CheckBillDate()
        {
            // This check applies only when PassOneDay is enabled. Parsing uses the current
            // culture, and a BillDate with a time of day other than midnight never equals
            // DateTime.Now.Date.
            if (UserConfigSetting.PassOneDay)
            {
                if (DateTime.Parse(args.BillDate) != DateTime.Now.Date)
                {
                    BillHandleResultException.ThrowError("录单日期必须与当前日期一致，请确认后重试！");

                }
            }
        }

        private void CheckStatus()
        {
            // A bill with an id of zero or less has no stored row yet, so it has no status to
            // compare.
            if (args.BillNumberID <= 0)
                return;

            string query = "SELECT isstop,ifaudit,isdone,isbillrefer,ismrprefer FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            SqlDbParameters ps = new SqlDbParameters();
            ps.Add("@billnumberID", args.BillNumberID);
            ps.Add("@billtype", args.BillType.ToInt());

            // Passing db.Transaction makes the read part of the same transaction as the save that
            // follows.
            var dic = db.SelectFirstRow(query, ps, db.Transaction);
            if (null == dic)
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");
                
            // ifaudit is compared as the integer 1, while the other flags are read as booleans.
            if(dic.GetValue<int>("ifaudit")==1)
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            if (dic.GetValue<bool>("isstop"))
                BillHandleResultException.ThrowStateError("该单据已整单中止，不允许执行保存或审核操作！");

            // These three flags are read with false as the fallback, whereas isstop above has
            // none.
            var oldIsDone = dic.GetValue<bool>("isdone",false);
            var oldIsBillRefer = dic.GetValue<bool>("isbillrefer", false);
            var oldIsMRPRefer = dic.GetValue<bool>("ismrprefer", false);
            // The client sends back the flags it loaded. For example, if it loaded IsDone as false
            // but the row now has isdone set, another operation has changed the bill and the user
            // must reload it.
            if (args.IsDone != oldIsDone
                || args.IsBillRefer != oldIsBillRefer
                || args.IsMRPRefer !=oldIsMRPRefer)
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
        }
    }
}
