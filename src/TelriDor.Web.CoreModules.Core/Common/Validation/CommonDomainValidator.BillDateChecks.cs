/*
 * Checks a bill's date against several limits: the current period's start, the business freeze
 * date, the last accounting period's end and, when branch-independent opening is on, the branch's
 * start period. All reads run inside the caller's DbContext transaction. The checks run in order,
 * and each one rejects the bill through BillHandleResultException.ThrowError when its condition
 * holds. Drafts skip the freeze-date and period-end checks.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 业务单据领域校验器
    /// </summary>
    public partial class CommonDomainValidator 
    {
        /// <summary>
        /// 校验录单日期不能小于本期开始日期或单据日期不能早于业务冻结日期
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="isini">是否期初单据</param>
        /// <param name="billdate">录单或单据日期</param>
        /// <param name="billtype">单据类型</param>
        public void CheckBillDateWhenStypeIndependentOpen(int sid,bool isini, string billdate,bool draft,BillType billtype,int id=0)
        {
            string sqlthisperiod = @"select startdate from Sys_MonthProc where sid=@sid and monthno='本期'";
            var thisperiod = DbContext.QueryFirstOrDefault(sqlthisperiod, new {sid = sid}, DbContext.Transaction);
            // With no current-period row the start becomes DateTime.MinValue. Then the
            // earlier-than check never fires, and any opening bill dated after MinValue fails the
            // next check.
            var thisstartdate = thisperiod == null ? DateTime.MinValue : thisperiod.startdate;
            // Opening bills are exempt here either through isini or through the three Ini bill
            // types, so an Ini-type bill with isini false still passes.
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < thisstartdate && !isini &&
                (billtype != BillType.IniArApBill && billtype != BillType.IniGoodsBill && billtype != BillType.IniBankBill),
                "录单日期小于本期开始日期，不能保存！");
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > thisstartdate && isini,
                "期初单据录单日期大于本期开始日期，不能保存！");

            string sqlfrozenDate = @"SELECT FrozenDate  FROM Sys_FrozenBusiness";
            // Takes the first Sys_FrozenBusiness row with no filter or ordering, so one freeze
            // date applies whatever sid is. The comparison is strict, so a bill dated exactly on
            // the freeze date passes.
            var frozenDate = DbContext.QueryFirstOrDefault(sqlfrozenDate, "", DbContext.Transaction);
            var frozendt = frozenDate == null ? DateTime.MinValue : frozenDate.FrozenDate;
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < frozendt && !draft,
                "单据日期小于业务冻结时间，不能过账！");

            // The latest accounting period is chosen by year, then period number. Bills dated
            // after its end are rejected unless they are drafts or an Ini type; isini alone does
            // not exempt them, and with no periods at all every such bill fails.
            string sqlFend = @"SELECT top 1 fend from  ac_period order by fyear desc, fperiod desc";
            var fend = DbContext.QueryFirstOrDefault(sqlFend, "", DbContext.Transaction);
            var fenddt = fend == null ? DateTime.MinValue : Convert.ToDateTime(fend.fend);
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > fenddt && !draft &&
                (billtype != BillType.IniArApBill && billtype != BillType.IniGoodsBill && billtype != BillType.IniBankBill),
                "单据日期不在设置的会计期间内，请设置相应的会计期间！");

            if (UserConfigSetting.StypeIndependentOpen)
            {
                // The branch's start year and period come from its per-branch config rows named
                // FYear and Period. A missing or zero value for either rejects the bill.
                var sfyear = DbContext.QueryFirstOrDefault(
                   @" select value as SFYear from sys_stype_userconfig ssu inner join Sys_SType_Config ssc on ssu.configno=ssc.configno where configname='FYear' and sid=@SID",
                    new { SID = sid }, DbContext.Transaction);
                var sfperiod = DbContext.QueryFirstOrDefault(
                    @" select value as sfperiod from sys_stype_userconfig ssu inner join Sys_SType_Config ssc on ssu.configno=ssc.configno where configname='Period' and sid=@SID",
                    new { SID = sid }, DbContext.Transaction);

                BillHandleResultException.ThrowError(sfyear == null || sfyear.Count == 0 || sfyear.SFYear == 0 ||
                    sfperiod == null || sfperiod.Count == 0 ||
                    sfperiod.sfperiod == 0,
                    "本单对应分支机构未设置启用期间！");

                var periodno = sfperiod == null ? 0 : sfperiod.sfperiod;
                var yearno = sfyear == null ? 0 : sfyear.SFYear;
                // For example, FYear 2023 with Period 3 reads the begin date of period 3 of year
                // 2023. If that period is not defined, the branch check is silently skipped.
                var fbegin = DbContext.QueryFirstOrDefault(
                "select fbegin from ac_period where fperiod=@fperiod and fyear=@fyear",
                new { fperiod = periodno, fyear = yearno }, DbContext.Transaction);
                if (fbegin == null || fbegin.Count == 0)
                    return;
                var startdate = fbegin.fbegin;
                // An opening bill may be dated on or before the branch start date, and a regular
                // bill on or after it, so the start date itself satisfies both.
                if (isini)//期初单据录单日期
                {
                    //录单日期不能大于分支机构的启用期间
                    BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > startdate,
                        string.Format("录单日期不能大于分支机构的启用期间（{0}期），请调整录单日期！", periodno));
                    return;
                }
                //过账日期不能早于分支机构的启用期间
                BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < startdate,
                    string.Format("单据日期不能早于分支机构的启用期间（{0}期），请调整单据日期！", periodno));
            }
        }
    }
}
