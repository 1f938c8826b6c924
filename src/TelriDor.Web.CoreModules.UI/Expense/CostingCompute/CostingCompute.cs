/*
 * Drives the cost-calculation page: Initialize fills the page context from user settings,
 * permissions and the dealThread progress state, and the web methods read work periods, begin
 * dates and fallback pricing from the session's database, run or poll a calculation, and clear
 * this period's log. The dealThread fields hold one recorded connection string, progress value and
 * option set, and each session compares its own connection string against them to tell its own run
 * from another company's. GetProgress hands a CostingInput to dealThread.Start, while Computing
 * runs ICostingCompute.Compute directly and sets progress to 1 before the call and to 100 when the
 * result carries only a message. Both parse the comma-separated product IDs in the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor;
using Newtonsoft.Json;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Expense.CostingCompute
{
    /// <summary>
    /// Page class; its public WebMethod members are the calls the page can make, and Initialize
    /// prepares the values the page is first shown with.
    /// </summary>
    public class CostingCompute : Page
    {
        /// <summary>
        /// Costing method code from the user configuration, set in Initialize; 0 and 4 are treated
        /// as average methods and 2 as full-month average.
        /// </summary>
        public int costing = 0;
        static object __locker = new object();
        public override void Initialize()
        {
            base.Initialize();
            // Every database call in this class uses the session's connection string, so each
            // company reads and writes its own database.
            string Connection = ConnectionUtils.GetSessionConnectionString;
            base.Context["LimitCostingCompute"] = LimitSetting.LIMIT_COSTCALCULATION;
            base.Context["LimitUserLog"] = LimitSetting.LIMIT_COSTINGLOG_BILL_SEARCH;
            // These defaults stand when no run of this company is in progress: progress 0, no
            // wait, options off, and an empty bill date that is later replaced by the current
            // time.
            int costingProgress = 0;
            base.Context["needwait"] = 0;
            bool ifautofreeze = false;
            bool ifautomonthproc = false;
            int computemode = 0;
            int workperiod = 0;
            string billdate = string.Empty;
            bool shownotice = false;
            int needwait = 0;

            IHashObjectList workPeriods = GetWorkPeriod(Connection);
            #region 判定当前是否有相同则连接字符串的总公司计算线程
            // An empty recorded connection string means no run has been recorded, so progress
            // stays 0.
            if (dealThread._connectionString == "")
            {
                costingProgress = 0;
            }
            else
            {
                // The recorded run belongs to this session's company, so its state is shown
                // instead of defaults.
                if (dealThread._connectionString == ConnectionUtils.GetSessionConnectionString)
                {
                    if (dealThread._costingProgress == 100)
                    {//成本计算已完成，清除上次计算残留在dealThread类中的数据
                        dealThread._costingProgress = 0;
                    }
                    else
                    {//当前单位正在执行成本计算
                        // Stored flags are 0 or 1 integers; any non-zero value becomes true.
                        ifautofreeze = dealThread._ifautofreeze == 0 ? false : true;
                        ifautomonthproc = dealThread._ifautomonthproc == 0 ? false : true;
                        computemode = dealThread._computemode;
                        // Maps the stored period ID to its zero-based ShowOrder, e.g. if that ID
                        // is the third row returned the page selects index 2; an ID no longer
                        // listed falls back to index 0.
                        WorkPeriodList tworkPeriod = GetWorkPeriodList(Connection).Where(item => item.WorkPeriod == dealThread._workperiod).FirstOrDefault();
                        if (tworkPeriod != null)
                        {
                            workperiod = tworkPeriod.ShowOrder;
                        }
                        else
                        {
                            workperiod = 0;
                        }
                        billdate = dealThread._billdate;
                    }
                    costingProgress = dealThread._costingProgress;
                }
                else
                {
                    
                    // Another company's run counts as busy only while its progress is between 1
                    // and 99; at 0 or 100 this company starts with no notice and no wait.
                    if (dealThread._costingProgress < 100 && dealThread._costingProgress > 0)
                    {//其他单位正在执行成本计算

                        costingProgress = 0;
                        needwait = 1;
                        shownotice = true;
                    }
                }
            }
            #endregion

            base.Context["shownotice"] = shownotice;
            base.Context["needwait"] = needwait;
            base.Context["costingProgress"] = costingProgress;
            base.Context["workperiod"] = workPeriods;
            costing = UserConfigSetting.Costing;
            // ifwa is true only for method 2, while ifave and frozen below need method 0 or 4, and
            // frozen also needs the frozen-date permission.
            base.Context["ifwa"] = costing == 2 ? true : false;
            base.Context["eid"] = SessionManager.EID;
            base.Context["frozen"] = ((costing == 0 || costing == 4) && LimitSetting.LIMIT_BUSINESS_DATE_FROZEN) ? true : false;
            base.Context["ifave"] = (costing == 0 || costing == 4) ? true : false;
            base.Context["monthend"] = LimitSetting.LIMIT_MONTH_BALANCE;
            base.Context["ifautofreeze"] = ifautofreeze;
            base.Context["ifautomonthproc"] = ifautomonthproc;
            base.Context["computemode"] = computemode;
            base.Context["workperiodID"] = workperiod;
            // With no running calculation the bill date defaults to the current time in the
            // server's default string format.
            base.Context["billdate"] = billdate == string.Empty ? DateTime.Now.ToString() : billdate;
            // The display name follows the costing code; 4 and any other unlisted code get the
            // default name.
            switch (UserConfigSetting.Costing)
            {
                case 0://移动加权平均法
                    base.Context["CostingName"] = "移动加权平均法";
                    break;
                case 1://先进先出法
                    base.Context["CostingName"] = "先进先出法";
                    break;
                case 2://全月一次平均
                    base.Context["CostingName"] = "全月一次平均";
                    break;
                case 3://手工指定法
                    base.Context["CostingName"] = "手工指定法";
                    break;
                default://商品成本算法
                    base.Context["CostingName"] = "商品成本算法";
                    break;
            }
        }

        /// <summary>
        /// 检测是否有其他总公司正在计算
        /// </summary>
        [WebMethod]
        public bool NeedWait()
        {
            bool result = false;
            // Same test as Initialize's other-company branch: true only when progress is between 1
            // and 99 and a different, non-empty connection string is recorded.
            if (dealThread._costingProgress > 0 && dealThread._costingProgress != 100 && dealThread._connectionString != "" && dealThread._connectionString != ConnectionUtils.GetSessionConnectionString)
            {
                result = true;
            }
            return result;
        }

        [WebMethod]
        public IHashObjectList GetWorkPeriod(string connectionstring)
        {
            // The connection comes from the session, not from the argument.
            string Connection = ConnectionUtils.GetSessionConnectionString;

            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(Connection))
            {
                // Lists the current period, found through the Sys_MonthProc row marked '本期', and
                // every later one in that year or later years; ShowOrder is each row's zero-based
                // position by year and end date.
                return c.Select(@"
                            SELECT '截止日期：'+DBO.F_FormatStringDate(a.FEnd) WorkPeriodFullName,a.ID  WorkPeriod,
                            ROW_NUMBER() OVER(ORDER BY a.FYear ASC,a.FEnd ASC)-1 ShowOrder
                            FROM AC_Period  a
                            WHERE EXISTS
                            (
                                SELECT a.ID
                                FROM Sys_MonthProc b
                                INNER JOIN AC_Period c
                                ON b.FYear=c.Fyear AND b.FPeriod=c.FPeriod
                                WHERE b.MonthNo='本期' AND (a.FYear>c.FYear OR (a.FYear=c.FYear AND a.ID>=c.ID))
                            ) 
                            ORDER BY a.FYear ASC,a.FEnd ASC
              
                        ");
            }
        }

        [WebMethod]
        public List<WorkPeriodList> GetWorkPeriodList(string connectionstring)
        {
            string Connection = ConnectionUtils.GetSessionConnectionString;

            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(Connection))
            {
                // Same query as GetWorkPeriod, but typed as WorkPeriodList so Initialize can look
                // up a period ID and read its ShowOrder; the field names match the column aliases.
                return c.Query<WorkPeriodList>(@"
                            SELECT '截止日期：'+DBO.F_FormatStringDate(a.FEnd) WorkPeriodFullName,a.ID  WorkPeriod,
                            ROW_NUMBER() OVER(ORDER BY a.FYear ASC,a.FEnd ASC)-1 ShowOrder
                            FROM AC_Period  a
                            WHERE EXISTS
                            (
                                SELECT a.ID
                                FROM Sys_MonthProc b
                                INNER JOIN AC_Period c
                                ON b.FYear=c.Fyear AND b.FPeriod=c.FPeriod
                                WHERE b.MonthNo='本期' AND (a.FYear>c.FYear OR (a.FYear=c.FYear AND a.ID>=c.ID))
                            ) 
                            ORDER BY a.FYear ASC,a.FEnd ASC
              
                        ").ToList();
            }
        }

        /// <summary>
        /// 成本计算进度获得
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetProgress(ComputeRequest request)
        {

            // Builds the same input as Computing and also passes IfStart and CostingProgress,
            // which only this path sends, then returns whatever dealThread.Start returns.
            int sid = request.Sid;
            string pids = request.Pids;
            int ifautofreeze = request.Ifautofreeze;
            int ifautomonthproc = request.Ifautomonthproc;
            string billdate = request.BillDate;
            int workperiod = request.Workperiod;
            int computemode = request.Computemode;


            CostingInput inputDto = new CostingInput
            {
                OperatorID = UserInfoSetting.UserTypeID,
                SID = sid,
                CalculateDate = DateTime.Now,
                CostingInputType = CostingInputType.PID//计算模式：单商品计算
            };

            // No product IDs means a batch calculation over all products.
            if (string.IsNullOrEmpty(pids))
            {
                inputDto.CostingInputType = CostingInputType.All;//计算模式：批量计算
            }
            else
            {
                // E.g. "12,35" adds PIDs 12 and 35; a non-numeric or empty entry such as "12,,35"
                // throws FormatException, which is not caught in this method.
                pids.Split(',').ToList().ForEach(item =>
                {
                    inputDto.CostingPIDInfos.Add(new CostingPIDInfo() { PID = Convert.ToInt32(item) });
                });
            }

            inputDto.BillDate = billdate;
            inputDto.WorkPeriod = workperiod;
            inputDto.IfAutoFreeze = ifautofreeze;
            inputDto.IfAutoMonthProc = ifautomonthproc;
            inputDto.ComputeMode = computemode;
            inputDto.SID = sid;
            inputDto.IfStart = request.IfStart;
            inputDto.Costing = request.Costing;
            // The session connection string is stored in the input, so the run is tied to this
            // company.
            inputDto.connectionString = ConnectionUtils.GetSessionConnectionString;
            inputDto.CostingProgress = request.CostingProgress;
            return dealThread.Start(inputDto);
        }

        /// <summary>
        /// 成本计算，供Costing.js调用
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput HandleCostAccounting(ComputeRequest request)
        {
            // Delegates unchanged to Computing, giving the script a second entry point with the
            // same result.
            return Computing(request);

        }

        /// <summary>
        /// 成本计算
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Computing(ComputeRequest request)
        {
            // Runs the calculation within this request and turns the ResultOutput into a page
            // message; any exception becomes an error message instead of propagating.
            int sid = request.Sid;
            string pids = request.Pids;
            int ifautofreeze = request.Ifautofreeze;
            int ifautomonthproc = request.Ifautomonthproc;
            string billdate = request.BillDate;
            int workperiod = request.Workperiod;
            int computemode =request.Computemode;
            try
            {
                CostingInput inputDto = new CostingInput
                {
                    OperatorID = UserInfoSetting.UserTypeID,
                    SID = sid,
                    CalculateDate = DateTime.Now,
                    CostingInputType = CostingInputType.PID//计算模式：单商品计算
                };

                if (string.IsNullOrEmpty(pids))
                {
                    inputDto.CostingInputType = CostingInputType.All;//计算模式：批量计算
                }
                else
                {
                    // Same parsing as GetProgress, but a bad entry here ends up in the catch below
                    // and is returned as an error.
                    pids.Split(',').ToList().ForEach(item =>
                    {
                        inputDto.CostingPIDInfos.Add(new CostingPIDInfo() { PID = Convert.ToInt32(item)  });
                    });
                }
                var result = new ResultOutput();

                inputDto.BillDate = billdate;
                inputDto.WorkPeriod = workperiod;
                inputDto.IfAutoFreeze = ifautofreeze;
                inputDto.IfAutoMonthProc = ifautomonthproc;
                inputDto.ComputeMode = computemode;
                inputDto.Costing = request.Costing;

                inputDto.connectionString = ConnectionUtils.GetSessionConnectionString;
                // Marks the calculation as started before the blocking Compute call.
                dealThread._costingProgress=1;
                result = IocInstance.Resolve<ICostingCompute>().Compute(inputDto);

                // Success with result data returns OK with the data as MetaData; progress is left
                // as it is on this path.
                if (result.IsSuccess() && result.ResultData!=null)
                {//成功计算
                    return new BillResultOutput(
                        new BillHandleResult
                        {
                            Message = result.Msg,
                            Type = MsgType.WithOk,
                            MetaData = result.ResultData
                        });
                }
                // Success with only a message sets progress to 100, which the next Initialize of
                // the same company resets to 0.
                if (result.IsSuccess() && !string.IsNullOrEmpty(result.Msg))
                {
                    dealThread._costingProgress=100;
                    return new BillResultOutput(
                    new BillHandleResult
                    {
                        Message = result.Msg, 
                        Type = MsgType.WithOk
                    });
                }
                else
                {//计算不成功
                    // Reached when Compute reports failure, or reports success with neither data
                    // nor message.
                    return new BillResultOutput(
                        new BillHandleResult
                        {
                            Message = result.Msg,
                            Type = MsgType.WithError
                        });


                }

            }
            catch (Exception ex)
            {
                // The exception is logged and its message sent to the page; progress keeps
                // whatever value it had.
                Logger.Error(ex);
                return new BillResultOutput(
                    new BillHandleResult
                    {
                        Message = ex.Message,
                        Type = MsgType.WithError
                    });
            }

           
        }

        /// <summary>
        /// Defaults to the container's logger and can be replaced through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;


        [WebMethod]
        public string getCostingBeginDate(int sid)
        {
            string Connection = ConnectionUtils.GetSessionConnectionString;

            // 成本计算-提示界面增加已设定的"计算开始时间"
            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(Connection))
            {
                SqlDbParameters p = new SqlDbParameters();

                p.Add("@intSID", sid);
                // With costing config '0' the begin date is the later of the current period start
                // and the latest frozen date; with '2' it is the period start; otherwise the text
                // shows both a moving-weighted date chosen that way and a full-month date from the
                // period start. If there is no frozen date, the comparison is not true, so the
                // period start is used.
                return c.SelectFirstRow(@"
                            DECLARE
		                            @datMonthStarDate	DATETIME,
		                            @datFrozenDate		DATETIME,
		                            @strInfo			NVARCHAR(MAX)

                            SELECT @datMonthStarDate=StartDate
                            FROM Sys_MonthProc
                            WHERE SID=@intSID AND MonthNo='本期'

                            SELECT @datFrozenDate=MAX(FrozenDate)
                            FROM Sys_FrozenBusiness
                            WHERE SID=@intSID AND FrozenDate IS NOT NULL

                            IF EXISTS(
	                            SELECT ConfigNo
	                            FROM Sys_Userconfig
	                            WHERE ConfigName='costing' AND Value='0'
                            )
                            BEGIN
	                            IF @datMonthStarDate<@datFrozenDate
	                            BEGIN
		                            SET @strInfo='成本计算开始日期：'+dbo.F_FormatStringDate(@datFrozenDate)
	                            END
	                            ELSE
	                            BEGIN
		                            SET @strInfo='成本计算开始日期：'+dbo.F_FormatStringDate(@datMonthStarDate)
	                            END
                            END
                            ELSE IF EXISTS(
	                            SELECT ConfigNo
	                            FROM Sys_Userconfig
	                            WHERE ConfigName='costing' AND Value='2'
                            )
                            BEGIN
	                            SET @strInfo='成本计算开始日期：'+dbo.F_FormatStringDate(@datMonthStarDate)
                            END
                            ELSE
                            BEGIN
	                            IF @datMonthStarDate<@datFrozenDate
	                            BEGIN
		                            SET @strInfo='移动加权成本计算开始日期：'+dbo.F_FormatStringDate(@datFrozenDate)
	                            END
	                            ELSE
	                            BEGIN
		                            SET @strInfo='移动加权成本计算开始日期：'+dbo.F_FormatStringDate(@datMonthStarDate)
	                            END
	
	                            SET @strInfo+='；全月平均成本计算开始日期：'+dbo.F_FormatStringDate(@datMonthStarDate)
                            END	

                            SELECT @strInfo begindate
                        ", p).GetValue<string>("begindate");
                
            }
        }


        [WebMethod]
        public IHashObject ExceptionCostingStrategy()
        {
            // Returns one row with the ordered fallback price chain plus the current
            // costing-related settings.
            string Connection = ConnectionUtils.GetSessionConnectionString;

            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(Connection))
            {
                // Joins set names as 'A->B->' and cuts the last two characters, e.g. length 6
                // becomes 'A->B'; under costing '2' the 'nearbyprice' entry is left out and
                // nearbycostpriceafter comes back empty.
                return c.SelectFirstRow(@"
                            DECLARE @CostingPriceName NVARCHAR(400)

                            SELECT @CostingPriceName=''

                            SELECT @CostingPriceName+=b.SetName+'->'
                            FROM Sys_Userconfig_ExceptionCostingStrategy a
                            INNER JOIN Bas_PriceNameSet b
                            ON a.Value=b.ID
                            WHERE 
                            (
                                (SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='costing')<>'2'
                                OR ((SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='costing')='2' AND a.PriceName<>'nearbyprice')
                            )
                            ORDER BY a.ShowOrder

                            SELECT SUBSTRING(@CostingPriceName,1,LEN(@CostingPriceName)-2)  ExceptionCostingStrategy,
                            (SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='costingoption') costingoption,
                            CASE WHEN ((SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='costing')='2') THEN '' ELSE  (SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='nearbycostpriceafter') END nearbycostpriceafter,
                            (SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='selectexceptioncostingstrategy') selectexceptioncostingstrategy,
                            (SELECT TOP 1 ISNULL(Value,'') FROM Sys_UserConfig	WHERE ConfigName='costing') costing,
                            (SELECT TOP 1 ISNULL(Value,'0') FROM Sys_UserConfig	WHERE ConfigName='zerostockqtyclearcosttotal') zerostockqtyclearcosttotal

                        ");


            }
        }

        /// <summary>
        /// 清空 当前会计期间 成本计算历史记录
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool DoClearLog()
        {
            // Deletes the calculation history from the current period's month-process date onward.
            string Connection = ConnectionUtils.GetSessionConnectionString;

            using (IDbContext c = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(Connection))
            {
                // The procedure runs in a transaction so a failure leaves no partial deletion once
                // rolled back.
                c.BeginTransaction();

                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@datStartTime", StypeMonthProcSetting.MonthProcDate);
                    c.Execute("Gp_Costing_ClearLog", p, c.Transaction, null, CommandType.StoredProcedure);
                    c.Commit();
                    return true;
                }
                catch (Exception E)
                {
                    // On failure the work is rolled back, the error is logged and the caller only
                    // gets false.
                    c.Rollback();

                    Logger.Error("清除本期所有商品的成本计算历史记录失败：" + E.Message);
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Request body from the page script; the Ifauto flags use 0 for off, and an empty Pids means
    /// calculate every product.
    /// </summary>
    [Serializable]
    public class ComputeRequest
    {
        public int Sid { get; set; }
        public string Pids { get; set; }
        public int Ifautofreeze { get; set; }
        public int Ifautomonthproc { get; set; }
        public int IfStart { get; set; }
        public string BillDate { get; set; }
        public int Workperiod { get; set; }
        public int Computemode { get; set; }
        public int Costing {get; set; }
        public string connectionString { get; set; }
        public int CostingProgress { get; set; }
    }

    /// <summary>
    /// One selectable work period: WorkPeriod is the period ID and ShowOrder its zero-based
    /// position in the list.
    /// </summary>
    [Serializable]
    public class WorkPeriodList : IObjectClone
    {
        public int ShowOrder;
        public string WorkPeriodFullName;
        public int WorkPeriod;
    }
}
