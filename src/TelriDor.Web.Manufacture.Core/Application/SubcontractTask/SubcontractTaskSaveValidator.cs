/*
 * Guards the save of an existing subcontract task bill by comparing the submitted state with the
 * stored row. Execute rejects a null input and then runs CheckStatus, which does nothing when
 * BillNumberID is 0 or less and otherwise reads the stored flags within the caller's transaction.
 * Every rejection is raised through BillHandleResultException, so a refused save shows up as an
 * exception rather than a return value.
 */
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// 保存转换器
    /// </summary>
    public class SubcontractTaskSaveValidator
    {
        private SubcontractTaskOrderIndex_SaveDto args;
        private IDbContext db;
        public SubcontractTaskSaveValidator(IDbContext db, SubcontractTaskOrderIndex_SaveDto input)
        {
            this.db = db; this.args = input;
        }

        public void Execute()
        {
            if (null == args)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            CheckStatus();
        }

        /// <summary>
        /// 检查录单日期
        /// </summary>
        private void CheckBillDate()
        {
            //检查录单日期是否需要等于当前日期？
            if (UserConfigSetting.PassOneDay)
            {
                // DateTime.Parse of a date-only string yields midnight, which equals
                // DateTime.Now.Date only on the same calendar day; a BillDate that carries a time
                // of day never matches.
                if (DateTime.Parse(args.BillDate) != DateTime.Now.Date)
                {
                    BillHandleResultException.ThrowError("录单日期必须与当前日期一致，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查订单状态
        /// </summary>
        private void CheckStatus()
        {
            // Only bills with a positive id are looked up; PackageModel sets -1, so imported bills
            // skip this check.
            if (args.BillNumberID <= 0)
            {
                return;
            }
            var sql = "SELECT isstop,ifaudit,isreceive,isreceiverefer,ismaterialrefer,ismaterialbackrefer FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberID=@billnumberID AND billtype=@billtype";
            var param = new TelriDor.DbConnection.SqlDbParameters();
            param.Add("@billnumberID", args.BillNumberID);
            param.Add("@billtype", args.BillType.ToInt());
            // Reads through db.Transaction so the state check runs inside the same transaction as
            // the save.
            var result = db.SelectFirstRow(sql, param, db.Transaction);
            if (null == result)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，该单据不存在！");
            }
            if (result.GetValue<bool>("ifaudit"))
            {
                BillHandleResultException.ThrowStateError("该单据已审核，请重新调入单据处理！");
            }
            if (result.GetValue<bool>("isstop"))
            {
                BillHandleResultException.ThrowStateError("该单据已中止，不允许执行保存或审核操作！");
            }
            // The four progress flags must equal the values the caller submitted; any difference
            // is rejected, because the bill's follow-up state no longer matches what is being
            // saved.
            var isReceive = result.GetValue<bool>("isreceive", false);
            var isReceiveRefer = result.GetValue<bool>("isreceiverefer", false);
            var isMaterialRefer = result.GetValue<bool>("ismaterialrefer", false);
            var isMaterialBackRefer = result.GetValue<bool>("ismaterialbackrefer", false);
            if (args.IsReceive != isReceive
                || args.IsReceiveRefer != isReceiveRefer
                || args.IsMaterialRefer != isMaterialRefer
                || args.IsMaterialBackRefer != isMaterialBackRefer)
            {
                BillHandleResultException.ThrowStateError("该单据状态已发生改变，请重新调入单据处理！");
            }
        }



    }
}
