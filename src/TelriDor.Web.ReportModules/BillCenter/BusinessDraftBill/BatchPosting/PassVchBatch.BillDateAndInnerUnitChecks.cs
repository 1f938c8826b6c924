/*
 * Pre-posting checks for the batch voucher posting class, each run against the caller's open
 * transaction. Each check takes a bill as an IHashObject and returns true with a bill-specific
 * message in msg when posting must be refused, or false with an empty msg when it passes. The
 * checks cover bill date against the current period start, the frozen date and the last accounting
 * period; other in/out business types; currency and branch rules for inner receivables lines.
 * GetGatherCompleteTotal instead returns the summed completed amount recorded against a
 * cash-receipt bill.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Models;
using JalviTec.ORM;
namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, ITransientDependency
    {

        /// <summary>
        /// 验证录单日期是否符合
        /// </summary>
        /// <param name="dbContext">dbcontext</param>
        /// <param name="bill">单据信息</param>
        /// <param name="msg">反馈提示</param>
        /// <returns>是否通过:错误true,正常false</returns>
        private bool CheckBillDate(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            // msg is cleared first so a caller that reuses one string across several checks never
            // sees a stale message when this check passes.
            msg = string.Empty;

            //判断本期的开始日期
            string sqlMonthProc = "SELECT TOP 1 Startdate FROM Sys_MonthProc WHERE MonthNo='本期' AND (SID=@sid OR @sid=0)";
            SqlDbParameters paramsMonthProc = new SqlDbParameters();
            paramsMonthProc.Add("@sid", bill.GetValue<int>("sid", 0));
            IHashObject objMonthProc = dbContext.SelectFirstRow(sqlMonthProc, paramsMonthProc, dbContext.Transaction);
            // When no current-period row exists, the bill is rejected through
            // BillHandleResultException.ThrowError rather than through msg, since there is no
            // start date to compare against.
            BillHandleResultException.ThrowError(objMonthProc == null, "系统开账日期有误！");
            // Bank reconciliation forms are exempt from the start-date rule; any other bill dated
            // even one day before the period's start date fails here.
            if (bill.GetValue<DateTime>("billdate") <
                objMonthProc.GetValue<DateTime>("startdate") && bill.GetValue<int>("billtype",0) !=(int)BillType.BankReconciliationForm)
            {
                msg = string.Format("单据编号【{0}】录单日期小于本期开始日期，不能过账！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }

            #region 冻结日期判断
            string sqlFrozenDate = "SELECT FrozenDate  FROM Sys_FrozenBusiness";
            dynamic frozenDateResult = dbContext.QueryFirstOrDefault(sqlFrozenDate, null, dbContext.Transaction);
            // With no Sys_FrozenBusiness row the frozen date becomes DateTime.MinValue, so no bill
            // date can be earlier and the check passes.
            dynamic frozenDate = frozenDateResult == null ? DateTime.MinValue : frozenDateResult.FrozenDate;
            // The comparison is dynamic because frozenDate comes from the dynamic query result; a
            // bill dated exactly on the frozen date is not earlier and passes.
            if (Convert.ToDateTime(bill.GetValue<DateTime>("billdate")) < frozenDate)
            {
                msg = string.Format("单据编号【{0}】录单日期不能小于冻结日期，不能过账！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            #endregion

            #region 会计期间

            // Ordering by fyear then fperiod descending yields the end date of the latest defined
            // accounting period, which is the upper bound for bill dates.
            string sqlAcPeriod = "SELECT top 1 fend from  ac_period order by fyear desc, fperiod desc";
            dynamic acperiodResult = dbContext.QueryFirstOrDefault(sqlAcPeriod, null, dbContext.Transaction);
            // With no ac_period row fend becomes DateTime.MinValue, so every bill date is later
            // and fails unless the bill is of type EXPENSE_CASH_VCHTYPE, which is always exempt
            // from this bound.
            dynamic fend = acperiodResult == null ? DateTime.MinValue : acperiodResult.fend;
            if (Convert.ToDateTime(bill.GetValue<DateTime>("billdate")) > fend && !(bill.GetValue<BillType>("billtype") == BillType.EXPENSE_CASH_VCHTYPE))
            {
                msg = string.Format("单据【{0}】单据日期不在设置的会计期间内，请在“系统管理→其他→会计期间维护”中（换行）通过点击【增加最大年度】进行最新会计期间的设置！！",
                    bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            #endregion

            return false;
        }

        /// <summary>
        /// 其他出入库过账验证
        /// </summary>
        /// <param name="dbContext">dbcontext</param>
        /// <param name="bill">单据信息</param>
        /// <param name="msg">反馈提示</param>
        /// <returns>是否通过:错误true,正常false</returns>
        private bool CheckOtherType(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            // Runs only the stored procedure check for the bill's other in/out business type,
            // using the bill's type, branch, the session operator and otherinouttype (0 when
            // absent).
            msg = string.Empty;
            SqlDbParameters paramsOtherInOutTypeCheck = new SqlDbParameters();
            paramsOtherInOutTypeCheck.Add("@billtype", bill.GetValue<int>("billtype", 0));
            paramsOtherInOutTypeCheck.Add("@sid", bill.GetValue<int>("sid", 0));
            paramsOtherInOutTypeCheck.Add("@OperatorId", SessionManager.EID);
            paramsOtherInOutTypeCheck.Add("@othertypeid", bill.GetValue<int>("otherinouttype",0));

            IHashObjectList dtOtherInOutTypeCheck = dbContext.Select("GP_OtherInOutBillOperationCheck", paramsOtherInOutTypeCheck, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            // The check fails on a null or empty result, and also when the first row's deleted
            // column is null or empty; only a non-empty value there counts as a pass.
            if (dtOtherInOutTypeCheck == null || dtOtherInOutTypeCheck.Count == 0 || string.IsNullOrEmpty(dtOtherInOutTypeCheck[0].GetValue<string>("deleted", string.Empty)))
            {
                msg = string.Format("单据编号【{0}】所选业务类别不存在{1}或业务类别中的项目不在权限范围内，不能保存过账！", bill.GetValue<string>("billcode", string.Empty),
                              VersionInfo.IsS9Version() ? "或与所选分支机构不匹配" : string.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 内部应收币种需要是本位币过账检查
        /// </summary>
        /// <param name="dbContext">dbConetxt</param>
        /// <param name="bill">单据信息</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>错误:true,正确false</returns>
        private bool CheckInnerReceivablesCid(IDbContext dbContext, IHashObject bill, ref string msg)
        {
            msg = string.Empty;
            // Any Bill_AccountCredence line of this bill on the inner receivables account with a
            // CID other than 1 makes the bill fail; TOP 1 1 only tests whether such a line exists.
            string sqlCheckInnerReceivablesCid =
                @" SELECT TOP 1 1 FROM dbo.Bill_AccountCredence WHERE BillNumberID=@billnumberid AND AID= "+
                AccountStr.InnerReceivables+@" AND CID<>1 ";
             SqlDbParameters paramsCheckInnerReceivablesCid = new SqlDbParameters();
             paramsCheckInnerReceivablesCid.Add("@billnumberid", bill.GetValue<int>("billnumberid", 0));
             IHashObject dtCheckInnerReceivablesCid = dbContext.SelectFirstRow(sqlCheckInnerReceivablesCid, paramsCheckInnerReceivablesCid, dbContext.Transaction);
            if (dtCheckInnerReceivablesCid != null)
            {
                msg = string.Format("单据编号【{0}】存在业务项目为内部应收时币种不为本位币情况，不能过账！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }

            #region 冻结日期判断
            // After the currency rule this method also applies the same frozen-date rule as
            // CheckBillDate, with a missing row again treated as DateTime.MinValue.
            string sqlFrozenDate = "SELECT FrozenDate  FROM Sys_FrozenBusiness";
            dynamic frozenDateResult = dbContext.QueryFirstOrDefault(sqlFrozenDate, null, dbContext.Transaction);
            dynamic frozenDate = frozenDateResult == null ? DateTime.MinValue : frozenDateResult.FrozenDate;
            if (Convert.ToDateTime(bill.GetValue<DateTime>("billdate")) < frozenDate)
            {
                msg = string.Format("单据编号【{0}】录单日期不能小于冻结日期，不能过账！", bill.GetValue<string>("billcode", string.Empty));
                return true;
            }
            #endregion
            return false;
        }
       
        /// <summary>
        /// 过账时明细内部应收的客户分支机构必须在表头记账范围内
        /// </summary>
        /// <param name="dbContext">dbContext</param>
        /// <param name="bill">单据信息</param>
        /// <param name="msg">反馈信息</param>
        /// <returns>错误:true,正确false</returns>
        private bool CheckInnerStype(IDbContext dbContext, IHashObject bill,ref string msg)
        {
            msg = string.Empty;
            // The branch-range rule applies only when the inner-customer setting equals
            // SellerSupplierBranceCompanyClient; under any other setting the method returns false
            // without querying.
            if (UserConfigSetting.innerstypesaleralation == (int) Customer.InnerSType.SellerSupplierBranceCompanyClient)
            {
                string sqlCheckInnerSTyper =
                    @" SELECT 1 FROM Bill_AccountCredence WHERE BillNumberID=@billnumberid AND AID=" +
                    AccountStr.InnerReceivables + @" ";
                SqlDbParameters paramsCheckInnerSTyper = new SqlDbParameters();
                paramsCheckInnerSTyper.Add("@billnumberid", bill.GetValue<int>("billnumberid", 0));
                // This first query only tests whether the bill has any inner receivables line at
                // all; without one the stricter query is skipped.
                IHashObject dtCheckInnerSTyper = dbContext.SelectFirstRow(sqlCheckInnerSTyper, paramsCheckInnerSTyper, dbContext.Transaction);
                if (dtCheckInnerSTyper != null)
                {
                    // A line passes only when its sid belongs to a branch sharing the header
                    // branch's VerifyID; the sid<>@sid condition leaves the header branch itself
                    // out of that allowed set.
                    sqlCheckInnerSTyper =
                        @" SELECT TOP 1 1 FROM Bill_AccountCredence WHERE BillNumberID=@billnumberid AND AID=" +
                        AccountStr.InnerReceivables +
                        @" AND sid NOT IN (
	                        SELECT sid FROM dbo.Bas_SType WHERE  VerifyID =(SELECT VerifyID FROM dbo.Bas_SType WHERE sid=@sid) AND sid<>@sid
                        )";
                    // Fresh parameters are built because the second query also needs @sid in
                    // addition to @billnumberid.
                    paramsCheckInnerSTyper = new SqlDbParameters();
                    paramsCheckInnerSTyper.Add("@billnumberid", bill.GetValue<int>("billnumberid", 0));
                    paramsCheckInnerSTyper.Add("@sid", bill.GetValue<int>("sid", 0));
                    dtCheckInnerSTyper = dbContext.SelectFirstRow(sqlCheckInnerSTyper, paramsCheckInnerSTyper, dbContext.Transaction);
                    if (dtCheckInnerSTyper!=null)
                    {
                        msg = string.Format("单据编号【{0}】明细中存在内部应收不是表头记账范围内的分支机构！", bill.GetValue<string>("billcode", string.Empty));
                        return true;
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// 获取现结收款的完成总金额
        /// </summary>
        /// <param name="dbContext">dbcontext</param>
        /// <param name="billnumberid">单据编号</param>
        /// <returns>获取现结收款的完成总金额</returns>
        public decimal GetGatherCompleteTotal(IDbContext dbContext, long billnumberid)
        {
            // ISNULL(SUM(...),0) makes the query return one row with 0 when no Bill_CompleteTotal
            // row references this bill, so the GetValue call below always has a row to read.
            string sqlCompleteTotal = " SELECT ISNULL(SUM(NCompleteTotal),0) as ncompletetotal FROM  Bill_CompleteTotal WHERE MoneyBillNumberID=@billnumberid ";
            SqlDbParameters paramsCompleteTotal = new SqlDbParameters();
            paramsCompleteTotal.Add("@billnumberid", billnumberid);
            IHashObject glCompleteTotal = dbContext.SelectFirstRow(sqlCompleteTotal, paramsCompleteTotal, dbContext.Transaction);
            // For example, two rows with NCompleteTotal 100 and 50 for the same MoneyBillNumberID
            // yield 150.
            return Convert.ToDecimal(glCompleteTotal.GetValue<decimal>("ncompletetotal",0));

        }
    }
}
