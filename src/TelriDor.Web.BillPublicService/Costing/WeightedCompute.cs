/*
 * Runs weighted-average inventory costing one accounting period at a time against a SQL Server
 * database, with most of the pricing work done inside stored procedures. Compute finds the target
 * and current periods and reads costing settings through GetCostingConfig. It then walks forward
 * from the current open period: abnormal bills, normal bills, receive bills, optional month close,
 * stock sum-up, optional freezing and a period log. The shared dealThread fields hold the run
 * identifier and progress, and RecordUserLog reads them to decide what it writes to
 * Costing_UserLog. Several DealXxxBillPType methods fetch a linear system from a procedure, solve
 * it with Resolve and its row helpers, and write per-item prices back; the remaining predicates
 * and lookups classify bill types and copy costs between related bill lines in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.DbConnection;
using TelriDor;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.BillPublicService.Costing
{
    [IocServiceNamed("WeightedAVE")]
    public class WeightedCompute : ICostingMethod, IComputeGoodsStocks, ITransientDependency
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly TelriDor.DbConnection.IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private readonly ICostingConfig _config;
        /// <summary>
        /// Starts as the no-op logger so that every Logger call below works even when no ILogger is
        /// registered in the container.
        /// </summary>
        private ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// All dependencies are stored as given. The logger is replaced only after IsRegistered
        /// confirms a registration, so construction does not depend on logging being configured.
        /// </summary>
        public WeightedCompute(IIocManager iocManager, ICostingConfig config, IUserIdentifier userIdentifier, TelriDor.DbConnection.IDbContextFactory dbfactory)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;

            // Checking registration first avoids resolving a service that may not exist, and keeps
            // NullLogger.Instance as the fallback.
            if (iocManager.IsRegistered<ILogger>())
            {
                Logger = iocManager.Resolve<ILogger>();
            }
            _config = config;
        }

        /// <summary>
        ///  获取成本配置信息
        /// </summary>
        /// <param name="conn"></param>
        public void GetCostingConfig(IDbContext conn, ref int notAllowNegativeCompute, ref int selectexceptioncostingstrategy, ref int nearByCostPriceAfter, ref string costingOption, ref string exceptioncostingstrategy, ref string costPriceSaleBack, ref string costPriceBuyBack)
        {
            #region 不允许负库存计算
            // Each setting is read in its own try block. A failed query logs the error and leaves
            // that ref argument at whatever value the caller passed in, and the remaining settings
            // are still read.
            try
            {
                // No parameters are bound; the empty collection only satisfies the ExecuteScalar
                // signature. The same holds for every query in this method.
                SqlDbParameters dbParams = new SqlDbParameters();
                // When the row is missing the query yields 0, and a NULL Value also becomes 0
                // through ISNULL. Both cases mean negative-stock computation is allowed.
                notAllowNegativeCompute = conn.ExecuteScalar<int>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='NotAllowNegativeCompute')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,0) Value FROM Sys_UserConfig WHERE ConfigName='NotAllowNegativeCompute'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT 0 Value
                                                            END", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                // Only the full exception text is logged. The ref argument keeps the caller's
                // initial value, which Compute sets to 0.
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 计算时异常仓库
            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // Same pattern as above: a missing row or a NULL Value both yield 0.
                selectexceptioncostingstrategy = conn.ExecuteScalar<int>(@"
                    IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='selectexceptioncostingstrategy')
                    BEGIN
                        SELECT ISNULL(Value,0) Value FROM Sys_UserConfig WHERE ConfigName='selectexceptioncostingstrategy'
                    END
                    ELSE
                    BEGIN
                        SELECT 0 Value
                    END ", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 可用负库存计算.负库存商品成本允许为０
            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // Unlike the two settings above, the fallback here is 1, both for a missing row
                // and for a NULL Value. Compute's local initial value is also 1, so a failed read
                // and an absent row give the same result.
                nearByCostPriceAfter = conn.ExecuteScalar<int>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='NearbyCostPriceAfter')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,1) Value FROM Sys_UserConfig WHERE ConfigName='NearbyCostPriceAfter'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT 1 Value
                                                            END", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 成本计算方式
            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // Read as a string with fallback '1'. Compute passes string.Empty in, so a failed
                // query leaves an empty string rather than '1'.
                costingOption = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='CostingOption')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'1') Value FROM Sys_UserConfig WHERE ConfigName='CostingOption'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '1' Value
                                                            END", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 异常单据按指定仓库成本计算

            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // Joins every PriceName in ShowOrder with a '|' before each one, then drops the
                // first character. For rows A and B the variable goes '' → '|A' → '|A|B' and ends
                // as 'A|B'. With no rows SUBSTRING of an empty string returns an empty string.
                exceptioncostingstrategy = conn.ExecuteScalar<string>(@"
                        DECLARE 
	                        @exceptioncostingstrategy	NVARCHAR(MAX)
	
                        SELECT @exceptioncostingstrategy=''
	
                        SELECT @exceptioncostingstrategy+='|'+PriceName
                        FROM Sys_Userconfig_ExceptionCostingStrategy
                        ORDER BY ShowOrder

                        SELECT @exceptioncostingstrategy=SUBSTRING(@exceptioncostingstrategy,2,LEN(@exceptioncostingstrategy))

                        SELECT @exceptioncostingstrategy exceptioncostingstrategy
                ", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 成本价返点－采购退货取退货单价
            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // A missing row or a NULL Value yields '0'. The isUse*CostPrice predicates compare
                // this kind of flag against the literal strings "0" and "1".
                costPriceBuyBack = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='costpricebuyback')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='costpricebuyback'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
            #region 成本价返点－销售退货取退货单价
            try
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                // The sale-back flag is read after the buy-back flag, but it comes earlier in the
                // ref parameter list. Callers therefore have to match arguments by position in the
                // signature, not by read order.
                costPriceSaleBack = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='costpricesaleback')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='costpricesaleback'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", dbParams, null, null, CommandType.Text);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }
            #endregion
        }

        /// <summary>
        /// Keeps one Costing_UserLog row per run. The run is identified by dealThread._newGUID, and
        /// each call deletes that run's Costing=2 row before inserting the new state, so the table
        /// always shows the latest state of the run.
        /// </summary>
        public void RecordUserLog(string connectionstring, CostingInput costingInput, CostingUserLogParam costingLogParam)
        {

            // An empty run identifier means nothing is logged. This includes every call after the
            // completion entry has cleared it below.
            if (dealThread._newGUID == "")
                return;
            using (
                    TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                        .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                        .CreateDbContext(connectionstring)
                )
            {

                // The shared progress is clamped to 100 in dealThread itself, before the local
                // copy is taken. Later readers of the field also see the clamped value.
                if (dealThread._costingProgress > 100)
                    dealThread._costingProgress = 100;
                int costingProgress = dealThread._costingProgress;
                // These two checks tie the completion message to progress 100. A completion entry
                // is dropped while progress is below 100, and at 100 every other message is
                // dropped. Compute forces progress to 100 just before its final call, so that call
                // passes both checks.
                if (costingProgress != 100 && costingLogParam.Comment == "成本计算完成")
                    return;
                if (costingProgress == 100 && costingLogParam.Comment != "成本计算完成")
                    return;

                // The DELETE and INSERT below run in this one transaction and commit together.
                conn.BeginTransaction();

                SqlDbParameters dbParams = new SqlDbParameters();

                dbParams.Add("@intSID", costingLogParam.Sid);
                dbParams.Add("@strETypeID", costingInput.OperatorID);
                // Costing is fixed at 2 here and in the DELETE's filter, so only this writer's row
                // for the run is replaced.
                dbParams.Add("@intCosting", 2);
                dbParams.Add("@intnotAllowNegativeCompute", costingLogParam.notAllowNegativeCompute);
                dbParams.Add("@strCalculateRule", costingInput.ComputeMode);
                // ZeroCostCategory is always logged as 0.
                dbParams.Add("@strZeroCostCategory", 0);
                dbParams.Add("@intNearByCostPriceAfter", costingLogParam.nearByCostPriceAfter);
                dbParams.Add("@intCostingOption", costingLogParam.costingOption);
                dbParams.Add("@SelectExceptionCostingStrategy", costingLogParam.selectexceptioncostingstrategy);
                dbParams.Add("@strExceptionCostingStrategy", costingLogParam.exceptioncostingstrategy);
                // The calculation date and the begin time both come from the run's start time.
                dbParams.Add("@datCalculateDate", costingLogParam.calculateBeginTime);
                dbParams.Add("@datBeginTime", costingLogParam.calculateBeginTime);
                dbParams.Add("@datEndTime", costingLogParam.calculateEndTime);
                dbParams.Add("@datBillBeginDate", costingLogParam.allBeginDate);
                dbParams.Add("@datBillEndDate", costingLogParam.allEndDate);
                dbParams.Add("@IfMonthEnd", costingInput.IfMonthEnd);
                dbParams.Add("@IfYearProc", costingInput.IfYearProc);
                // The same identifier is the key for the DELETE and for the new row.
                dbParams.Add("@NewGUID", dealThread._newGUID);
                dbParams.Add("@ErrorCode", costingLogParam.ErrorCode);
                dbParams.Add("@Comment", costingLogParam.Comment);
                dbParams.Add("@CostingProgress", costingProgress);

                // EID comes from a scalar TOP 1 subquery on Bas_Employee by the operator's TypeID.
                // When no employee matches, the inserted EID is NULL rather than the insert
                // failing.
                string sql = @"

                DELETE Costing_UserLog WHERE NewGUID=@NewGUID     AND Costing=2

                INSERT Costing_UserLog(NewGUID,SID,EID,CalculateDate,
                BeginTime,EndTime,CalculateRule,ZeroCostCategory,
	            BillBeginDate,BillEndDate,Costing,notAllowNegativeCompute,
	            NearByCostPriceAfter,CostingOption,
	            SelectExceptionCostingStrategy,ExceptionCostingStrategy,IfMonthEnd,IfYearProc,ErrorCode,Comment,CostingProgress)
	            SELECT @NewGUID,@intSID, (SELECT TOP 1 EID FROM Bas_Employee WHERE TypeID=@strETypeID), @datCalculateDate,
	            @datBeginTime,@datEndTime,@strCalculateRule,@strZeroCostCategory,
	            @datBillBeginDate,@datBillEndDate,@intCosting,@intnotAllowNegativeCompute,
	            @intNearByCostPriceAfter,@intCostingOption,
	            @SelectExceptionCostingStrategy,@strExceptionCostingStrategy,@IfMonthEnd,@IfYearProc,@ErrorCode,@Comment,@CostingProgress";

                conn.Execute(sql, dbParams, conn.Transaction, null, CommandType.Text);

                conn.Commit();
                // Clearing the identifier after the completion entry ends logging for this run.
                // Any later call returns at the first check.
                if (costingLogParam.Comment == "成本计算完成")
                {
                    dealThread._newGUID = "";
                }
            }
        }


        /// <summary>
        /// 加权平均单价算法调用单据成本处理存储过程
        /// </summary>
        /// <param name="costingInput"></param>
        public List<BillDetailEntity> Compute(CostingInput costingInput)
        {
            // Resolves the periods and settings, logs a start entry, then processes one period per
            // loop pass. The loop starts at the current open period and runs through workPeriod,
            // or stops earlier when no next period exists. Short queries each open their own
            // connection, while each period's processing shares one connection across several
            // sequential transactions. The returned list is the empty list created below; all
            // results are written by the procedures.
            string connectionString = costingInput.connectionString;

            Logger.Debug("WA开始成本计算" + DateTime.Now.ToShortTimeString());
            #region ①获取存储过程参数

            // A WorkPeriod of 0 is treated as "not given" and is replaced by the current open
            // period further down.
            int workPeriod = costingInput.WorkPeriod;
            string Billdate = costingInput.BillDate;
            int iFAutoFreeze = costingInput.IfAutoFreeze;            //是否自动冻结
            int iFAutoMonthProc = costingInput.IfAutoMonthProc;          //是否自动月结
            int computeMode = costingInput.ComputeMode;              //计算模式

            // These locals are the initial values that GetCostingConfig overwrites. Each one keeps
            // its value here only when its own query fails.
            int notAllowNegativeCompute = 0;                    //不允许负库存计算
            int selectexceptioncostingstrategy = 0;                    //计算异常仓库
            int nearByCostPriceAfter = 1;                    //可用负库存计算
            string costingOption = string.Empty;                     //成本计算方式
            string exceptionCostingStrategy = string.Empty;          //异常单据按指定仓库成本计算

            #endregion
            #region ②获取存储过程需要的数据

            // In compute mode 1 the target period is the one whose FBegin–FEnd range contains the
            // bill date. If no period contains it, the period with the latest FBegin is used
            // instead.
            if (computeMode == 1)
            {
                if (Billdate == string.Empty)
                {
                    // An empty bill date defaults to today, formatted by FormatCN, before the
                    // period lookup and before the mode-1 cap on period end dates.
                    Billdate = DateTime.Now.FormatCN();
                }
                using (
                    TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                        .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                        .CreateDbContext(connectionString)
                    )
                {
                    // Both branches return a row only if AC_Period has rows. With an empty table
                    // the dynamic result is null and reading ID throws, so this mode needs at
                    // least one period defined.
                    dynamic dynamic_workPeriod = conn.QueryFirstOrDefault(@"
                        IF EXISTS(
	                        SELECT a.ID
	                        FROM AC_Period a
	                        WHERE  @billdate BETWEEN a.FBegin AND a.FEnd
                        )
                        BEGIN
	                        SELECT a.ID
	                        FROM AC_Period a
	                        WHERE  @billdate BETWEEN a.FBegin AND a.FEnd
                        END
                        ELSE
                        BEGIN
	                        SELECT a.ID
	                        FROM AC_Period a
	                        WHERE a.FBegin=
	                        (
		                        SELECT MAX(b.FBegin) FBegin
		                        FROM AC_Period b
	                        )
                        END ", new { billdate = Billdate }, conn.Transaction);

                    workPeriod = dynamic_workPeriod.ID;
                }
            }

            // These receive the sale-back flag and the buy-back flag respectively, in the order of
            // GetCostingConfig's last two ref parameters. Each keeps "0" if its query fails.
            string costPriceBackMatchSql = "0";
            string costPriceBackGetSql = "0";
            using (
                TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                    .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                    .CreateDbContext(connectionString)
                )
            {
                GetCostingConfig(conn, ref notAllowNegativeCompute, ref selectexceptioncostingstrategy, ref nearByCostPriceAfter, ref costingOption, ref exceptionCostingStrategy, ref costPriceBackGetSql, ref costPriceBackMatchSql);

            }
            string startDate = string.Empty;          //系统起使年月
            string endDate = string.Empty;            //系统终止年月
            DateTime startTime = DateTime.Now;
            int nowPeriod = 0;

            using (
                TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                    .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                    .CreateDbContext(connectionString)
                )
            {
                // The current open period is the Sys_MonthProc row whose MonthNo is 本期, joined to
                // Ac_Period by year and period number. Its ID becomes nowPeriod, where the loop
                // starts, and its StartDate becomes the logged start of the whole range.
                var sqlResult = conn.SelectFirstRow(@"
                    SELECT b.ID,a.StartDate 
                    FROM Sys_MonthProc a
                    INNER JOIN Ac_Period b
                    ON a.FYear=b.FYear AND a.FPeriod=b.FPeriod
                    WHERE a.MonthNo='本期'
                        ");

                nowPeriod = sqlResult.GetValue<int>("id");
                startDate = sqlResult.GetValue<string>("startdate");
            }
            //如果传入的期间值为空，则系统会默认以当前启用期间为起始点，否则以传入值为起始点  
            if (workPeriod == 0)
            {
                workPeriod = nowPeriod;
            }
            using (
                TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                    .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                    .CreateDbContext(connectionString)
                )
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@id", workPeriod);
                // endDate first holds the target period's end for the start log entry. Inside the
                // loop it is overwritten with each processed period's end.
                var sqlResult = conn.SelectFirstRow(@"
                    SELECT FEnd
                    FROM Ac_Period 
                    WHERE ID=@id
                        ", dbParams);
                endDate = sqlResult.GetValue<string>("fend");


            }


            #endregion
            #region ③准备向后台传递数据
            // Nothing is ever added to this list in Compute; it is returned empty.
            List<BillDetailEntity> billLists = new List<BillDetailEntity>();
            List<CostingPIDInfo> PTypeList = costingInput.CostingPIDInfos;
            int sid = costingInput.SID;
            // Costing 2 turns automatic freezing off for the whole run, whatever IfAutoFreeze
            // says.
            if (costingInput.Costing == 2)
            {
                iFAutoFreeze = 0;
            }
            #endregion

            int workPeirodFYear = 0;
            int workPeirodFPeriod = 0;
            int nowPeirodFyear = 0;
            int nowPeriodFPeriod = 0;

            // One log parameter object is reused for every log call in the run. After this point
            // only Comment, calculateEndTime and CostingProgress change.
            CostingUserLogParam costingLogParam = new CostingUserLogParam();
            costingLogParam.Sid = sid;
            costingLogParam.allBeginDate = startDate;
            costingLogParam.allEndDate = endDate;
            costingLogParam.notAllowNegativeCompute = notAllowNegativeCompute;
            costingLogParam.nearByCostPriceAfter = nearByCostPriceAfter;
            costingLogParam.selectexceptioncostingstrategy = selectexceptioncostingstrategy;
            costingLogParam.exceptioncostingstrategy = exceptionCostingStrategy;
            costingLogParam.costingOption = costingOption;
            costingLogParam.calculateBeginTime = startTime;
            costingLogParam.Comment = "开始成本计算";
            costingLogParam.calculateEndTime = DateTime.Now;
            // Progress here is whatever the shared field still holds. If an earlier run left it at
            // 100, RecordUserLog drops this start entry, because only the completion message is
            // accepted at 100.
            costingLogParam.CostingProgress = dealThread._costingProgress;// 成本计算进度;

            RecordUserLog(connectionString, costingInput, costingLogParam);



            using (
                TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                    .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                    .CreateDbContext(connectionString)
                )
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@workperiod", workPeriod);
                // The target period's year and period number form the upper bound of the loop
                // condition below.
                var sqlResult = conn.SelectFirstRow(@"
                    SELECT FYear,FPeriod
                    FROM Ac_Period
                    WHERE ID=@workperiod
                        ", dbParams);

                workPeirodFYear = sqlResult.GetValue<int>("fyear");
                workPeirodFPeriod = sqlResult.GetValue<int>("fperiod");
            }

            DateTime currentMonthStartTime = DateTime.Now;
            DateTime currentMonthEndTime = DateTime.Now;
            using (
                TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                    .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                    .CreateDbContext(connectionString)
                )
            {

                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@nowperiod", nowPeriod);
                dbParams.Add("@computemode", computeMode);
                dbParams.Add("@billdate", Billdate);
                // Only FYear and FPeriod are read from this row. They seed the year/period cursor
                // that the loop advances; the period bounds are re-read in each pass.
                var sqlResult = conn.SelectFirstRow(@"
                    SELECT FYear,FPeriod,FBegin,CASE WHEN @computemode<>1 THEN FEnd ELSE CASE WHEN @billdate<Fend THEN @billdate ELSE Fend END END Fend
                    FROM Ac_Period
                    WHERE ID=@nowperiod
                        ", dbParams);

                nowPeirodFyear = sqlResult.GetValue<int>("fyear");
                nowPeriodFPeriod = sqlResult.GetValue<int>("fperiod");
            }
            // flag becomes false when the period after the current one has no Ac_Period row. That
            // ends the loop even if the target has not been reached.
            bool flag = true;
            DateTime thisBillBeginTime = DateTime.Now;//本次处理单据的开始时间
            DateTime thisBillEndTime = DateTime.Now;

            int count = 0;
            long totalLoopNum = 0;
            // totalLoopNum is the progress denominator. Within one year it is the distance between
            // the two period IDs, so IDs 5 and 8 give 3. Across years it is the year difference
            // times 12, so a target two years ahead gives 24.
            if (workPeirodFYear == nowPeirodFyear)
                totalLoopNum = nowPeriod > workPeriod ? (nowPeriod - workPeriod) : (workPeriod - nowPeriod);
            else
                totalLoopNum = (workPeirodFYear - nowPeirodFyear) * 12;
            // Progress is set to 2 once setup is done. The loop then raises it from there.
            dealThread._costingProgress = 2;
            // The loop runs while the cursor is not past the target: either the target year is
            // later, or it is the same year with an equal or higher period number. Passes start at
            // nowPeriod and move forward one period each time.
            while (flag && (workPeirodFYear > nowPeirodFyear || (workPeirodFYear == nowPeirodFyear && workPeirodFPeriod >= nowPeriodFPeriod)))
            {
                //获取当前期间的起始日期与截止日期
                thisBillBeginTime = DateTime.Now;
                using (
                    TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                        .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                        .CreateDbContext(connectionString)
                    )
                {


                    SqlDbParameters dbParams = new SqlDbParameters();
                    dbParams.Add("@nowperiod", nowPeriod);
                    dbParams.Add("@computemode", computeMode);
                    dbParams.Add("@billdate", Billdate);
                    // Mode 1 caps the period end at the bill date. With FEnd on the 31st and a
                    // bill date of the 15th, Fend comes back as the 15th; every other mode gets
                    // FEnd unchanged. This is the same query as before the loop, but here
                    // nowPeriod has moved on.
                    var sqlResult = conn.SelectFirstRow(@"
                    SELECT FYear,FPeriod,FBegin,CASE WHEN @computemode<>1 THEN FEnd ELSE CASE WHEN @billdate<Fend THEN @billdate ELSE Fend END END Fend
                    FROM Ac_Period
                    WHERE ID=@nowperiod
                        ", dbParams);


                    currentMonthStartTime = sqlResult.GetValue<DateTime>("fbegin");
                    currentMonthEndTime = sqlResult.GetValue<DateTime>("fend");

                    // startDate is filled from the first processed period only when Sys_MonthProc
                    // supplied no start date.
                    if (startDate == string.Empty)
                    {
                        startDate = currentMonthStartTime.ToShortDateString();
                    }
                    endDate = currentMonthEndTime.ToShortDateString();
                }

                // count is the number of periods processed so far. It is the numerator of the
                // progress ratio.
                count++;


                using (
                    TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                        .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                        .CreateDbContext(connectionString)
                    )
                {
                    Logger.Debug("成本重算开始判断是否重算" + DateTime.Now.ToShortTimeString());

                    #region 异常单据重算
                    // Each stage of a period commits on its own, so a failure in a later stage
                    // leaves the earlier stages of this period committed. An abnormal-bill failure
                    // rolls back only that stage and aborts the whole run with an exception, so no
                    // completion log entry is written.
                    conn.BeginTransaction();
                    bool isDealAbnormalPType = DealAbnormalBillPType(conn, sid, nowPeriod);
                    if (!isDealAbnormalPType)
                    {
                        conn.Rollback();
                        throw new InvalidOperationException("异常单据成本计算失败");
                    }

                    conn.Commit();
                    #endregion
                    #region 正常单据计算各仓库商品成本
                    conn.BeginTransaction();
                    List<ReturnCostPrice> returnCostPriceList1 = new List<ReturnCostPrice>();
                    // DealNormalPType logs its own exceptions without rethrowing, so this stage
                    // reaches Commit even when the procedure call failed.
                    returnCostPriceList1 = DealNormalPType(conn, sid, PTypeList, nowPeriod);
                    conn.Commit();

                    Logger.Debug("完成非同价调拨非组装拆装商品成本计算");

                    // This entry and the next are stored only while progress is below 100. At 100
                    // RecordUserLog drops every message except the completion one.
                    costingLogParam.Comment = "处理完一般单据";
                    costingLogParam.calculateEndTime = DateTime.Now;
                    costingLogParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionString, costingInput, costingLogParam);

                    #endregion
                    #region 其他单据商品成本回冲
                    conn.BeginTransaction();
                    // Fills receive-type bill prices by solving the cost system from
                    // GP_DealReceiveBillPType within this period's transaction.
                    bool isDealReceiveBillPType = DealReceiveBillPType(conn, sid, PTypeList, nowPeriod, costingInput);
                    conn.Commit();

                    costingLogParam.Comment = "处理完其他单据";
                    costingLogParam.calculateEndTime = DateTime.Now;
                    costingLogParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionString, costingInput, costingLogParam);

                    #endregion
                    #region 进行月度月结
                    // Month close runs only when IfAutoMonthProc is 1. An @intReturn of -2 from
                    // the procedure rolls the close back, and any other value commits it.
                    if (iFAutoMonthProc == 1)
                    {
                        conn.BeginTransaction();
                        Int32 returnValue1 = 0;
                        string returnMsg1 = string.Empty;

                        SqlDbParameters sqlDbParameters1 = new SqlDbParameters();
                        sqlDbParameters1.Add("@intSID", sid);
                        sqlDbParameters1.Add("@chvComment", "月结存");
                        // Output parameters are declared with placeholder values and read back
                        // after Execute through Get<T>.
                        sqlDbParameters1.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                        sqlDbParameters1.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                        conn.Execute("Gp_InsertMonthProc", sqlDbParameters1, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                        returnValue1 = sqlDbParameters1.Get<int>("@intReturn");
                        returnMsg1 = sqlDbParameters1.Get<string>("@strMsg");
                        if (returnValue1 == (-2))
                        {
                            conn.Rollback();
                        }
                        else
                        {
                            conn.Commit();
                        }
                    }
                    #endregion
                    #region 计算所有商品结存数量/金额
                    // thisBillEndTime is taken before the sum-up, so the period's logged end time
                    // does not include the time GP_Costing_sumUp takes.
                    thisBillEndTime = DateTime.Now;
                    conn.BeginTransaction();
                    SqlDbParameters dbParams = new SqlDbParameters();
                    dbParams.Add("@intSID", sid);
                    // GP_Costing_sumUp recalculates the stock balances for the set of books after
                    // this period's costs are in place.
                    conn.Execute("GP_Costing_sumUp", dbParams, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                    conn.Commit();
                    #endregion
                    #region 判断下一个月是否还有需要处理的单据
                    // Advances the year/period cursor. Periods below 12 step by one, and period 13
                    // wraps to period 1 of the next year. Period 12 moves to 13 only when that
                    // year has a 13th period, and otherwise to period 1 of the next year. Example:
                    // year Y period 12 with a 13th-period row goes to (Y, 13), then to (Y+1, 1).
                    if (nowPeriodFPeriod < 12)
                    {
                        nowPeriodFPeriod = nowPeriodFPeriod + 1;
                    }
                    else if (nowPeriodFPeriod == 13)
                    {
                        nowPeriodFPeriod = 1;
                        nowPeirodFyear = nowPeirodFyear + 1;
                    }
                    else if (nowPeriodFPeriod == 12)
                    {
                        //检测本年度是否存在13期间

                        int ifExitsThirteenPeriod = 0;
                        // A separate connection checks for the 13th period, apart from the
                        // per-period connection and its transactions.
                        using (IDbContext conn1 = FrameWorks.IocInstance.Resolve<global::TelriDor.DbConnection.IDbContextFactory>("").CreateDbContext(connectionString))
                        {
                            dbParams = new SqlDbParameters();
                            dbParams.Add("@nowFYear", nowPeirodFyear);

                            var sqlResult = conn1.SelectFirstRow(@"
                        IF EXISTS(
	                        SELECT ID
	                        FROM Ac_Period
	                        WHERE FYear=@nowFYear AND FPeriod=13
                        )
                        BEGIN
	                        SELECT 1 ifExistsThirteenPeriod
                        END
                        ELSE
                        BEGIN
	                        SELECT 0 ifExistsThirteenPeriod
                        END
                        
                        ", dbParams);

                            ifExitsThirteenPeriod = sqlResult.GetValue<int>("ifexiststhirteenperiod");
                        }
                        if (ifExitsThirteenPeriod == 1)
                        {
                            nowPeriodFPeriod = 13;
                        }
                        else
                        {
                            nowPeriodFPeriod = 1;
                            nowPeirodFyear = nowPeirodFyear + 1;
                        }
                    }

                    // The next period's ID is looked up by the advanced year and period number. A
                    // null row from SelectFirstRow clears flag, so this is the last pass.
                    using (
                        TelriDor.DbConnection.IDbContext conn1 = FrameWorks.IocInstance
                            .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                            .CreateDbContext(connectionString)
                        )
                    {

                        SqlDbParameters dbParams1 = new SqlDbParameters();
                        dbParams1.Add("@nowFYear", nowPeirodFyear);
                        dbParams1.Add("@nowFPeriod", nowPeriodFPeriod);
                        var sqlResult = conn1.SelectFirstRow(@"
                            SELECT ID
                            FROM AC_Period
                            WHERE FYear=@nowFYear AND FPeriod=@nowFPeriod
                        ", dbParams1);
                        if (sqlResult != null)
                        {
                            nowPeriod = sqlResult.GetValue<int>("id");
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    #endregion
                    #region 冻结单据
                    // Freezing uses the processed period's end date, which in mode 1 is the capped
                    // bill date. It runs after the cursor has moved, but the dates still belong to
                    // the period just processed.
                    if (iFAutoFreeze == 1)
                    {
                        SqlDbParameters dbParams2 = new SqlDbParameters();
                        dbParams2.Add("@sid", sid);
                        dbParams2.Add("@frozedate", currentMonthEndTime);
                        conn.ExecuteNonQueryProcedure("Gp_FrozeBusiness", dbParams2 , conn.Transaction, null);
                    }
                    #endregion

                    // The per-period log goes to GP_Costing_DealLog on its own connection and
                    // transaction. It records this pass's processing start and end times and the
                    // period's begin and end dates.
                    using (
                        TelriDor.DbConnection.IDbContext conn1 = FrameWorks.IocInstance
                            .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                            .CreateDbContext(connectionString)
                        )
                    {
                        conn1.BeginTransaction();
                        SqlDbParameters dbParams3 = new SqlDbParameters();
                        dbParams3.Add("@intSID", sid);
                        dbParams3.Add("@strETypeID", costingInput.OperatorID);
                        dbParams3.Add("@intCosting", 2);
                        dbParams3.Add("@strCalculateRule", computeMode);
                        dbParams3.Add("@strExceptionCostingStrategy", exceptionCostingStrategy);
                        // The calculation date is passed as text from DateTime.Now.ToString(), so
                        // its format follows the current culture.
                        dbParams3.Add("@datCalculateDate", DateTime.Now.ToString());
                        dbParams3.Add("@datBeginTime", thisBillBeginTime);
                        dbParams3.Add("@datEndTime", thisBillEndTime);
                        dbParams3.Add("@datBillBeginDate", currentMonthStartTime);
                        dbParams3.Add("@datBillEndDate", currentMonthEndTime);
                        conn1.Execute("GP_Costing_DealLog", dbParams3, conn1.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                        conn1.Commit();
                    }
                }
                //总进度为｛result＋（processingSpeed／共计的月数）／总月数*100｝
                if (totalLoopNum == 0)
                {
                    dealThread._costingProgress = 100;

                }
                else
                {
                    // Progress only moves forward: the ratio count/totalLoopNum×100 replaces it
                    // only when larger. With a total of 3, count 1 gives 33 (Convert.ToInt16
                    // rounds 33.33) and count 2 gives 67. The ratio can exceed 100 when the loop
                    // makes more passes than totalLoopNum, hence the cap.
                    if (dealThread._costingProgress < Convert.ToInt16(((count * 1.0) / totalLoopNum) * 100))
                    {
                        dealThread._costingProgress = Convert.ToInt16(((count * 1.0) / totalLoopNum) * 100);
                    }
                    if (dealThread._costingProgress > 100)
                        dealThread._costingProgress = 100;
                    // The comment carries the progress number. RecordUserLog drops it once
                    // progress has reached 100.
                    costingLogParam.Comment = "计算到" + dealThread._costingProgress.ToString();
                    costingLogParam.calculateEndTime = DateTime.Now;
                    costingLogParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionString, costingInput, costingLogParam);
                }
            }
            // When no pass ran at all, because the target was before the current period, progress
            // is still finished at 100.
            if (count == 0)
            {
                dealThread._costingProgress = 100;
            }

            #region 记录成本日志
            // The completion entry is written last with progress forced to 100. That is the one
            // state RecordUserLog accepts at 100, and the call also clears the run identifier.
            costingLogParam.Comment = "成本计算完成";
            costingLogParam.calculateEndTime = DateTime.Now;
            dealThread._costingProgress = 100;
            costingLogParam.CostingProgress = 100;
            RecordUserLog(connectionString, costingInput, costingLogParam);

            #endregion


            return billLists;
        }

        /// <summary>
        /// Returns the given list unchanged. In this class all stock work for the weighted method
        /// happens in the procedures called from Compute.
        /// </summary>
        public List<BillDetailEntity> DealGoodsStocks(IDbContext conn, int sid, List<BillDetailEntity> billLists,
            List<IniDataEntity> IniData, List<PTypePriceEntity> ptypeinfos, List<InOutStockEntity> inoutstockInfos, int costingMethod, List<OriginalIniDataEntity> originalIniData, CostingInput costinginput)
        {
            return billLists;
        }

        /// <summary>
        /// 是否使用成本价返点
        /// </summary>
        /// <param name="costPriceBuyBack">采购退货</param>
        /// <returns></returns>
        public bool isUseBuyBillCostPrice(int billType, bool inOrOut, long oldBillNumberID, string costPriceBuyBack)
        {
            // True only when three conditions hold: the buy-back flag is "1", the line refers to
            // an original bill (oldBillNumberID above 0), and the type is 6 or an inbound 161.
            // Example: type 161, flag "1", old ID 500 and inOrOut false gives false.
            if (costPriceBuyBack == "1")
            {
                if (oldBillNumberID > 0)
                {
                    if (new List<int> { 6 }.Contains(billType))
                    {

                        return true;
                    }
                    else if (oldBillNumberID > 0 && inOrOut == true && new List<int> { 161 }.Contains(billType))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public bool isUseSaleBillCostPrice(int billType, bool inOrOut, long oldBillNumberID, string costPriceSaleBack)
        {
            // True only when three conditions hold: the sale-back flag is "1", oldBillNumberID is
            // above 0, and the type is 45 in either direction, or 160 or 215 outbound. Any other
            // flag value gives false regardless of type.
            if (costPriceSaleBack == "1")
            {
                if (oldBillNumberID > 0)
                {
                    if (new List<int> { 45 }.Contains(billType))
                    {

                        return true;
                    }
                    else if (oldBillNumberID > 0 && inOrOut == false && new List<int> { 160 }.Contains(billType))
                    {
                        return true;
                    }
                    else if (oldBillNumberID > 0 && inOrOut == false && new List<int> { 215 }.Contains(billType))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 根据退货变量与单据类型监测是否使用成本价返点
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <param name="oldBillNumberID"></param>
        /// <param name="costPriceBuyBack"></param>
        /// <returns></returns>
        public bool isUseBillCostPrice(int billType, bool inOrOut, long oldBillNumberID, string costPriceBuyBack)
        {
            // Checked in order and the first match wins. Types 34, 201 and 14 always qualify.
            // Types 6 and 161 qualify when the buy-back flag is "0", or when it is "1" and the
            // line has no original bill (ID 0 or -1); 161 also qualifies whenever it is outbound.
            // Types 57, 21, 17 and 16 qualify outbound only, and 23 never does. Example: type 6
            // with flag "1" and old ID 500 gives false.
            if (new List<int> { 34, 201, 14 }.Contains(billType))
            {
                return true;
            }
            else if (costPriceBuyBack == "1" && (oldBillNumberID == 0 || oldBillNumberID == -1) && new List<int> { 6 }.Contains(billType))
            {
                return true;
            }
            else if (costPriceBuyBack == "0" && new List<int> { 6 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut == false && new List<int> { 161 }.Contains(billType))
            {
                return true;
            }
            else if ((costPriceBuyBack == "1" && (oldBillNumberID == 0 || oldBillNumberID == -1)) && inOrOut == true && new List<int> { 161 }.Contains(billType))
            {
                return true;
            }
            else if (costPriceBuyBack == "0" && new List<int> { 161 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut == false && new List<int> { 57 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut == false && new List<int> { 21 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut == false && new List<int> { 17 }.Contains(billType))
            {
                return true;
            }
            else if (new List<int> { 23 }.Contains(billType))
            {
                return false;
            }
            else if (inOrOut == false && new List<int> { 16 }.Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 存在下列情况需要进行填写成本价
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <param name="oldBillNumberID"></param>
        /// <returns></returns>
        public bool isFillBillCostPrice(int billType, bool inOrOut, long oldBillNumberID)
        {
            // True for types 11, 202, 45, 160, 305 and 215 in any direction, and for type 16 only
            // inbound. Type 6 needs an original bill, and type 161 needs both an inbound direction
            // and an original bill; everything else is false.
            if (new List<int> { 11, 202, 45, 160, 305, 215 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut && new List<int> { 16 }.Contains(billType))
            {
                return true;
            }
            else if ((oldBillNumberID > 0) && new List<int> { 6 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut && (oldBillNumberID > 0) && new List<int> { 161 }.Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 退货相关取成本价
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="oldBillType"></param>
        /// <param name="oldBillNumberID"></param>
        /// <param name="oldBillID"></param>
        /// <param name="qty"></param>
        /// <param name="i"></param>
        /// <param name="costinginput"></param>
        /// <returns></returns>
        public List<BillDetailEntity> backBillGetRelativeCostPrice(List<BillDetailEntity> billLists, int oldBillType,
            long oldBillNumberID, long oldBillID, decimal qty, int i, CostingInput costinginput)
        {
            decimal costprice;
            decimal costtotal;
            // The original line is found by bill number, bill type and line ID together. If
            // several lines share those keys, the first one in list order wins.
            var matchBill = billLists.Where(item => item.BillNumberID == oldBillNumberID
                                                                    && item.BillType == oldBillType
                                                                    && item.ID == oldBillID).FirstOrDefault();
            if (matchBill != null)
            {
                costprice = matchBill.CostPrice;
                // A full-quantity return (its quantity the original's, negated) takes the negated
                // original total, so the return cancels the original cost exactly. A partial return
                // multiplies price by quantity and rounds to TotalDigit places.
                if (qty == -1 * matchBill.Qty)
                {
                    costtotal = -(matchBill.CostTotal);
                }
                else
                {
                    costtotal = (costprice * qty).ToFix(costinginput.TotalDigit);
                }
                // The return line at index i takes the original's price, so both lines carry the
                // same unit cost even when the totals differ by rounding.
                billLists[i].CostPrice = costprice;
                billLists[i].CostTotal = costtotal;



            }
            else
            {
                // When no original line is found, CostPrice is set to -1 as a marker and CostTotal
                // keeps its previous value.
                billLists[i].CostPrice = -1;
            }

            // The same list instance is returned after being changed in place at index i.
            return billLists;
        }



        /// <summary>
        /// 获取成本参考数据期初数据
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="costingMethod"></param>
        /// <param name="beginDate"></param>
        /// <returns></returns>
        public List<IniDataEntity> GetIniData(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int costingMethod, string beginDate)
        {
            // Always returns null, so anything that uses the result has to accept a null list.
            List<IniDataEntity> iniEntitys = null;
            return iniEntitys;

        }

        public List<OriginalIniDataEntity> GetOriginalIniData(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int costingMethod, string beginDate)
        {
            // Always returns null, like GetIniData.
            List<OriginalIniDataEntity> originalIniDataEntities = null;
            return originalIniDataEntities;

        }

        public bool isUseRelativeCostPrice(int billType, bool inOrOut)
        {

            // Returns true only for the outbound side of types 703, 704, 802, 803 and 805. Every
            // inbound side, both sides of 705 and 804, and all other types return false.
            if (new List<int> { 703 }.Contains(billType) && inOrOut == true)//组装单 装配的入
            {
                return false;
            }
            else if (new List<int> { 703 }.Contains(billType) && inOrOut == false)//组装单 装配的出
            {
                return true;
            }
            else if (new List<int> { 704 }.Contains(billType) && inOrOut == false)//拆装单 拆卸的出
            {
                return true;
            }
            else if (new List<int> { 704 }.Contains(billType) && inOrOut == true)//拆装单 拆卸的入
            {
                return false;
            }
            else if (new List<int> { 705 }.Contains(billType) && inOrOut == true)//加工单 原材料的入
            {
                return false;
            }
            else if (new List<int> { 705 }.Contains(billType) && inOrOut == false) //加工单 加工成品的出
            {
                return false;
            }
            else if (new List<int> { 802 }.Contains(billType) && inOrOut == true) //委外发货的入
            {
                return false;
            }
            else if (new List<int> { 802 }.Contains(billType) && inOrOut == false) //委外发货的出
            {
                return true;
            }
            else if (new List<int> { 803 }.Contains(billType) && inOrOut == false) //委外发货收回的出
            {
                return true;
            }
            else if (new List<int> { 803 }.Contains(billType) && inOrOut == true) //委外发货收回的入
            {
                return false;
            }
            else if (new List<int> { 804 }.Contains(billType) && inOrOut == true) //委外加工单的入
            {
                return false;
            }
            else if (new List<int> { 804 }.Contains(billType) && inOrOut == false) //委外加工单的出
            {
                return false;
            }
            else if (new List<int> { 805 }.Contains(billType) && inOrOut == true) //委外加工完工的入
            {
                return false;
            }
            else if (new List<int> { 805 }.Contains(billType) && inOrOut == false)//委外加工完工的出
            {
                return true;
            }
            else
            {
                return false;
            }



        }

        /// <summary>
        /// 获取成本回冲取的相关商品成本金额、成本单价
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillType"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillID"></param>
        /// <param name="qty"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public BillDetailEntity GetRelativeCostPrice(List<BillDetailEntity> billLists, int nowBillType,
            long nowBillNumberID, long nowBillID, decimal qty, int i)
        {
            // The two flag pairs decide which of two rows in the same bill line is the source
            // (relativeBuy) and which receives the cost (relativeSale).
            int isWorkShop = 0;
            int isSubcontract = 0;

            int nowIsWorkShop = 0;
            int nowIsSubcontract = 0;
            // For 703 the source has IsWorkShop 0 and the target 1; for 704 and 705 this is
            // reversed. Any type outside 703–705 leaves both IsWorkShop values at 0.
            if (nowBillType == 703)
            {
                isWorkShop = 0;
                nowIsWorkShop = 1;
            }
            else if (nowBillType == 704)
            {

                isWorkShop = 1;
                nowIsWorkShop = 0;
            }
            else if (nowBillType == 705)
            {

                isWorkShop = 1;
                nowIsWorkShop = 0;
            }
            // Independently of the block above, 802 makes the source IsSubcontract 0 and the
            // target 1, while 803 and 804 reverse it. For a type in neither group all four flags
            // stay 0, so both queries below select the same row.
            if (nowBillType == 802)
            {
                isSubcontract = 0;
                nowIsSubcontract = 1;
            }
            else if (nowBillType == 803)
            {

                isSubcontract = 1;
                nowIsSubcontract = 0;
            }
            else if (nowBillType == 804)
            {

                isSubcontract = 1;
                nowIsSubcontract = 0;
            }



            // The source and target share bill number, type and line ID and differ only in the two
            // flags. The first match is taken in each query.
            var relativeBuy = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                    && item.BillType == nowBillType
                                                                    && item.ID == nowBillID
                                                                    && item.IsWorkShop == isWorkShop
                                                                    && item.IsSubcontract == isSubcontract
                                                               ).FirstOrDefault();

            var relativeSale = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                    && item.BillType == nowBillType
                                                                    && item.ID == nowBillID
                                                                    && item.IsWorkShop == nowIsWorkShop
                                                                    && item.IsSubcontract == nowIsSubcontract
                                                              ).FirstOrDefault();

            // The target takes the source's price and its negated total, so the two rows cancel: a
            // source total of 250 gives -250. Both rows must exist, because FirstOrDefault yields
            // null and the member access then throws.
            relativeSale.CostTotal = -relativeBuy.CostTotal;
            relativeSale.CostPrice = relativeBuy.CostPrice;

            return relativeSale;
        }
        /// <summary>
        /// 获取外委发货收回回冲原价值
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillType"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillID"></param>
        /// <param name="qty"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public BillDetailEntity GetSubcontractReceiveCostPrice(List<BillDetailEntity> billLists, int oldBillType,
            long oldBillNumberID, long oldBillID, int nowBillType,
            long nowBillNumberID, long nowBillID, decimal qty, int i, CostingInput costinginput)
        {
            // Both rows are looked up with IsWorkShop 0 and IsSubcontract 1. The source is found
            // by the original bill's keys and the target by the current bill's keys.
            int isWorkShop = 0;
            int isSubcontract = 1;

            int nowIsWorkShop = 0;
            int nowIsSubcontract = 1;

            var relativeBuy = billLists.Where(item => item.BillNumberID == oldBillNumberID
                                                                    && item.BillType == oldBillType
                                                                    && item.ID == oldBillID
                                                                    && item.IsWorkShop == isWorkShop
                                                                    && item.IsSubcontract == isSubcontract
                                                               ).FirstOrDefault();

            var relativeSale = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                    && item.BillType == nowBillType
                                                                    && item.ID == nowBillID
                                                                    && item.IsWorkShop == nowIsWorkShop
                                                                    && item.IsSubcontract == nowIsSubcontract
                                                              ).FirstOrDefault();


            // Both rows must exist or the dereference throws. The price always comes from the
            // source, and the total depends on whether the return is full or partial.
            relativeSale.CostPrice = relativeBuy.CostPrice;
            // A full return, where the target quantity is the negated source quantity, takes the
            // negated source total. Any other quantity is multiplied by the price and passed
            // through ToFix with TotalDigit. Example: source qty -8, total -100, price 12.5 and
            // target qty 5 gives 62.5.
            if (relativeSale.Qty == -relativeBuy.Qty)
            {
                relativeSale.CostTotal = -relativeBuy.CostTotal;
            }
            else
            {
                relativeSale.CostTotal = (relativeSale.Qty * relativeSale.CostPrice).ToFix(costinginput.TotalDigit);
            }

            return relativeSale;
        }


        /// <summary>
        /// 从成本表取值返回成本
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <returns></returns>
        public bool isUseWorkShopCostPrice(int billType, bool inOrOut)
        {
            // True for inbound type 704 and for type 705 in either direction; everything else is
            // false.
            if (new List<int> { 704 }.Contains(billType) && inOrOut == true) //拆装单  入 拆卸入
            {
                return true;
            }
            else if (new List<int> { 705 }.Contains(billType))//加工单
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 委外取原价值
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <returns></returns>
        public bool isUseSubcontractCostPrice(int billType, bool inOrOut)
        {
            // True for inbound 805, inbound 803 and type 804 in either direction. Outbound 805 and
            // 803, and all other types, are false.
            if (new List<int> { 805 }.Contains(billType) && inOrOut == true) //委外 加工完工  入
            {
                return true;
            }
            else if (new List<int> { 803 }.Contains(billType) && inOrOut == true) //委外 发货收回  入
            {
                return true;
            }
            else if (new List<int> { 804 }.Contains(billType))
            {
                //当用委外回冲委外发货成本时，用委外发货的出取成本来计算，落单未对方向做限制，业务上都是用“出”方向。
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 原料价值统计
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public decimal GetMaterialCost(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID)
        {
            decimal materialCost;
            materialCost = 0;
            // Selects material lines (IsProduct 0) of the same bill and type that are linked to
            // the given product row.
            var materialCostGroup = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                    && item.BillType == nowBillType
                                                                    && item.RelativeProductRowID == relativeProductRowID
                                                                    && item.IsProduct == 0);

            // Adds up the CostTotal of those lines. No matching lines give 0.
            materialCost = materialCostGroup.Sum(item => item.CostTotal);
            return materialCost;
        }
        /// <summary>
        /// 成品确认量总计
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public decimal GetProductConfirmQty(List<BillDetailEntity> billLists,
                                            long nowBillNumberID,
                                            int nowBillType,
                                            long relativeProductRowID)
        {
            // Uses the same filter as GetMaterialCost but over product lines (IsProduct 1), and
            // sums their quantities. No matching lines give 0.
            var confirmGroup = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                                        && item.BillType == nowBillType
                                                                                        && item.RelativeProductRowID == relativeProductRowID
                                                                                        && item.IsProduct == 1);
            decimal confirmQty = confirmGroup.Sum(item => item.Qty);
            return confirmQty;
        }
        /// <summary>
        /// 相关成品最大明细ID
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public long GetProductMaxBillID(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID)
        {
            var relativeMaxGroup = billLists.Where(item => item.BillNumberID == nowBillNumberID
                                                                                    && item.BillType == nowBillType
                                                                                    && item.RelativeProductRowID == relativeProductRowID
                                                                                    && item.IsProduct == 1);
            // Max over an empty sequence of long throws InvalidOperationException, so at least one
            // product line must match.
            long relateMaxID = relativeMaxGroup.Max(item => item.ID);

            return relateMaxID;
        }

        /// <summary>
        /// 处理问题单据的商品成本
        /// </summary>
        /// <returns></returns>
        public bool DealAbnormalBillPType(IDbContext conn, int sid, int workPeriod)
        {
            // Runs GP_DealAbnormalPType inside the caller's transaction. An exception is logged
            // and turned into false, which makes Compute roll back this stage and stop the run.
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // @intWorkPeirod receives the period being processed, which is nowPeriod in
                // Compute's loop, not the target period.
                conn.Execute("GP_DealAbnormalPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
                return false;
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理正常单据各仓库商品成本
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="workPeriod"></param>
        /// <returns></returns>
        public List<ReturnCostPrice> DealNormalPType(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int workPeriod)
        {
            // Sends the item list as a table parameter built by ToDataTable and runs
            // GP_DealNormalPType inside the caller's transaction. Exceptions are logged and not
            // rethrown, and the method returns the empty list created here.
            List<ReturnCostPrice> ptypeCostPriceList = new List<ReturnCostPrice>();
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                conn.Execute("GP_DealNormalPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
            }

            return ptypeCostPriceList;
        }


        /// <summary>
        /// 处理其他九种单据商品成本
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="workPeriod"></param>
        /// <returns></returns>
        public bool DealOtherKIDReturnBillPType(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int workPeriod, CostingInput costinginput)
        {
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // The procedure is expected to return three result sets: coefficients first,
                // right-hand values second, and the rows that receive prices third. A single
                // result set, or any of the three being empty, means there is nothing to solve and
                // counts as success.
                DataTable[] procedureTables = conn.ExecuteProcedureEx("GP_DealOtherKIDReturnBillPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                if (procedureTables.Count() == 1)
                {
                    return true;
                }
                var ptypecostTable = procedureTables[0];
                if (ptypecostTable.Rows.Count == 0)
                {
                    return true;
                }
                var outTable = procedureTables[1];
                if (outTable.Rows.Count == 0)
                {
                    return true;
                }
                var inTable = procedureTables[2];

                if (inTable.Rows.Count == 0)
                {
                    return true;
                }
                // The size of the system is the number of right-hand rows, so the first set has to
                // flatten to an updateCount × updateCount matrix to pass Resolve's shape check.
                int updateCount = outTable.Rows.Count;

                ArrayList pcost = new ArrayList();
                ArrayList dataList = new ArrayList();
                ArrayList returnList = new ArrayList();
                // Each row is read from its second column on, with the first column skipped, and
                // values are appended row by row into one flat list. Blank cells, database nulls
                // included, become 0. Example: rows (x, 2, 4) and (x, 1, 3) flatten to 2, 4, 1, 3.
                foreach (DataRow dr in ptypecostTable.Rows
                    )
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            pcost.Add(0M);
                        }
                        else
                        {
                            pcost.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }
                // Each right-hand row is expected to hold one value after the skipped first
                // column, giving exactly updateCount values.
                foreach (DataRow dr in outTable.Rows)
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            dataList.Add(0M);
                        }
                        else
                        {
                            dataList.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }

                // Resolve overwrites pcost and dataList in place and returns a new list of
                // solutions, each passed through ToFix with PriceDigit.
                returnList = Resolve(pcost, updateCount, dataList, costinginput);

                // Column names and order form the table shape sent as @PTypeCostPriceList. It is
                // shared by all four solver methods.
                string[] muster = new string[] { "PID", "KID", "WID", "DealBID", "CostPrice", "CostPriceSource", "IsAllot", "IsWorkShop", "IsSubcontract" };
                DataTable updateTable = new DataTable();
                foreach (string item in muster)
                {
                    updateTable.Columns.Add(item);
                }
                int solutionIndex = 0;

                // Solutions are assigned to rows of the third set by position, so that set's order
                // must match the unknowns' order and it must not have more rows than there are
                // solutions. Only PID and KID are taken from each row.
                foreach (DataRow dr in inTable.Rows)
                {
                    var dtnr = updateTable.NewRow();
                    dtnr["PID"] = dr[0];
                    dtnr["KID"] = dr[1];

                    // The solution is passed through ToFix with PriceDigit a second time, after
                    // Resolve has already done so.
                    dtnr["CostPrice"] = ((decimal)returnList[solutionIndex]).ToFix(costinginput.PriceDigit);
                    // CostPriceSource is left blank, and WID, DealBID and the three flags are 0
                    // for every row of this kind of bill.
                    dtnr["CostPriceSource"] = "";
                    dtnr["WID"] = 0;
                    dtnr["DealBID"] = 0;
                    dtnr["IsAllot"] = 0;
                    dtnr["IsWorkShop"] = 0;
                    dtnr["IsSubcontract"] = 0;
                    updateTable.Rows.Add(dtnr);
                    solutionIndex++;
                }

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeCostPriceList", updateTable);
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // GP_Costing_WA_FillInOut writes the solved prices back within the same
                // transaction as the read.
                conn.Execute("GP_Costing_WA_FillInOut", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                // Any failure, from the procedures, the decimal conversions or Resolve's shape
                // check, is logged and reported as false.
                Logger.Error(ee.ToString());
                return false;
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 处理移动单据商品成本
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="workPeriod"></param>
        /// <returns></returns>
        public bool DealMoveBillPType(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int workPeriod, CostingInput costinginput)
        {
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Follows the same three-result-set protocol as DealOtherKIDReturnBillPType, with
                // GP_DealMoveBillPType as the source.
                DataTable[] procedureTables = conn.ExecuteProcedureEx("GP_DealMoveBillPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                if (procedureTables.Count() == 1)
                {
                    return true;
                }
                var ptypecostTable = procedureTables[0];
                if (ptypecostTable.Rows.Count == 0)
                {
                    return true;
                }
                var outTable = procedureTables[1];
                if (outTable.Rows.Count == 0)
                {
                    return true;
                }
                var inTable = procedureTables[2];

                if (inTable.Rows.Count == 0)
                {
                    return true;
                }
                int updateCount = outTable.Rows.Count;

                ArrayList pcost = new ArrayList();
                ArrayList dataList = new ArrayList();
                ArrayList returnList = new ArrayList();
                // The first column is skipped and blanks become 0, exactly as in the other
                // solvers.
                foreach (DataRow dr in ptypecostTable.Rows
                    )
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            pcost.Add(0M);
                        }
                        else
                        {
                            pcost.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }
                foreach (DataRow dr in outTable.Rows)
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            dataList.Add(0M);
                        }
                        else
                        {
                            dataList.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }

                // The solutions come back in unknown order and are then matched to third-set rows
                // by position.
                returnList = Resolve(pcost, updateCount, dataList, costinginput);


                string[] muster = new string[] { "PID", "KID", "WID", "DealBID", "CostPrice", "CostPriceSource", "IsAllot", "IsWorkShop", "IsSubcontract" };
                DataTable updateTable = new DataTable();
                foreach (string item in muster)
                {
                    updateTable.Columns.Add(item);
                }
                int solutionIndex = 0;

                // Rows are matched to solutions by position. Only PID and KID are copied, and the
                // location and flag columns are 0.
                foreach (DataRow dr in inTable.Rows)
                {
                    var dtnr = updateTable.NewRow();
                    dtnr["PID"] = dr[0];
                    dtnr["KID"] = dr[1];

                    dtnr["CostPrice"] = ((decimal)returnList[solutionIndex]).ToFix(costinginput.PriceDigit);
                    dtnr["CostPriceSource"] = "";
                    dtnr["WID"] = 0;
                    dtnr["DealBID"] = 0;
                    dtnr["IsAllot"] = 0;
                    dtnr["IsWorkShop"] = 0;
                    dtnr["IsSubcontract"] = 0;
                    updateTable.Rows.Add(dtnr);
                    solutionIndex++;
                }

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeCostPriceList", updateTable);
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Writes the move-bill prices through the same fill procedure as the other
                // solvers.
                conn.Execute("GP_Costing_WA_FillInOut", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
                return false;
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理包装单据商品成本
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="workPeriod"></param>
        /// <returns></returns>
        public bool DealPacketBillPType(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int workPeriod, CostingInput costinginput)
        {
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Follows the same three-result-set protocol with GP_DealPacketBillPType as the
                // source. Zero sets beyond the first, or any empty set, mean success with nothing
                // written.
                DataTable[] procedureTables = conn.ExecuteProcedureEx("GP_DealPacketBillPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                if (procedureTables.Count() == 1)
                {
                    return true;
                }
                var ptypecostTable = procedureTables[0];
                if (ptypecostTable.Rows.Count == 0)
                {
                    return true;
                }
                var outTable = procedureTables[1];
                if (outTable.Rows.Count == 0)
                {
                    return true;
                }
                var inTable = procedureTables[2];

                if (inTable.Rows.Count == 0)
                {
                    return true;
                }
                int updateCount = outTable.Rows.Count;

                ArrayList pcost = new ArrayList();
                ArrayList dataList = new ArrayList();
                ArrayList returnList = new ArrayList();
                // Values are flattened from the second column on, row by row, with blanks as 0.
                foreach (DataRow dr in ptypecostTable.Rows
                    )
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            pcost.Add(0M);
                        }
                        else
                        {
                            pcost.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }
                foreach (DataRow dr in outTable.Rows)
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            dataList.Add(0M);
                        }
                        else
                        {
                            dataList.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }

                // pcost and dataList are consumed in place by the solver.
                returnList = Resolve(pcost, updateCount, dataList, costinginput);


                string[] muster = new string[] { "PID", "KID", "WID", "DealBID", "CostPrice", "CostPriceSource", "IsAllot", "IsWorkShop", "IsSubcontract" };
                DataTable updateTable = new DataTable();
                foreach (string item in muster)
                {
                    updateTable.Columns.Add(item);
                }
                int solutionIndex = 0;

                foreach (DataRow dr in inTable.Rows)
                {
                    var dtnr = updateTable.NewRow();
                    dtnr["PID"] = dr[0];
                    dtnr["KID"] = dr[1];

                    // Each third-set row takes the solution at the same index. Location and flag
                    // columns stay 0, as in the move and other-bill variants.
                    dtnr["CostPrice"] = ((decimal)returnList[solutionIndex]).ToFix(costinginput.PriceDigit);
                    dtnr["CostPriceSource"] = "";
                    dtnr["WID"] = 0;
                    dtnr["DealBID"] = 0;
                    dtnr["IsAllot"] = 0;
                    dtnr["IsWorkShop"] = 0;
                    dtnr["IsSubcontract"] = 0;
                    updateTable.Rows.Add(dtnr);
                    solutionIndex++;
                }

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeCostPriceList", updateTable);
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Writes the package-bill prices back in the caller's transaction.
                conn.Execute("GP_Costing_WA_FillInOut", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
                return false;
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理收发单据商品成本
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="sid"></param>
        /// <param name="PTypeList"></param>
        /// <param name="workPeriod"></param>
        /// <returns></returns>
        public bool DealReceiveBillPType(IDbContext conn, int sid, List<CostingPIDInfo> PTypeList, int workPeriod, CostingInput costinginput)
        {
            int returnValue = 0;
            string returnMsg = string.Empty;
            try
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();

                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeList", PTypeList.ToDataTable());
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // Follows the same three-result-set protocol with GP_DealReceiveBillPType as the
                // source. Compute calls it in every period pass.
                DataTable[] procedureTables = conn.ExecuteProcedureEx("GP_DealReceiveBillPType", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                if (procedureTables.Count() == 1)
                {
                    return true;
                }
                var ptypecostTable = procedureTables[0];
                if (ptypecostTable.Rows.Count == 0)
                {
                    return true;
                }
                var outTable = procedureTables[1];
                if (outTable.Rows.Count == 0)
                {
                    return true;
                }
                var inTable = procedureTables[2];

                if (inTable.Rows.Count == 0)
                {
                    return true;
                }
                int updateCount = outTable.Rows.Count;

                ArrayList pcost = new ArrayList();
                ArrayList dataList = new ArrayList();
                ArrayList returnList = new ArrayList();
                // Values are flattened and blanks are set to 0 as in the other solvers, so the
                // first set's first column is ignored here too.
                foreach (DataRow dr in ptypecostTable.Rows
                    )
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            pcost.Add(0M);
                        }
                        else
                        {
                            pcost.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }
                foreach (DataRow dr in outTable.Rows)
                {
                    for (int num = 1; num < dr.ItemArray.Count(); num++)
                    {
                        if (dr[num].ToString() == string.Empty)
                        {
                            dataList.Add(0M);
                        }
                        else
                        {
                            dataList.Add(Convert.ToDecimal(dr[num]));
                        }
                    }
                }

                // Solving here works as in the other solvers; only the way rows are filled
                // afterwards differs.
                returnList = Resolve(pcost, updateCount, dataList, costinginput);

                string[] muster = new string[] { "PID", "KID", "WID", "DealBID", "CostPrice", "CostPriceSource", "IsAllot", "IsWorkShop", "IsSubcontract" };
                DataTable updateTable = new DataTable();
                foreach (string item in muster)
                {
                    updateTable.Columns.Add(item);
                }
                int solutionIndex = 0;

                // Unlike the other three solvers, WID, DealBID, IsAllot, IsWorkShop and
                // IsSubcontract are copied from columns 2 to 6 of the third set. That set
                // therefore needs at least seven columns.
                foreach (DataRow dr in inTable.Rows)
                {
                    var dtnr = updateTable.NewRow();
                    dtnr["PID"] = dr[0];
                    dtnr["KID"] = dr[1];

                    dtnr["CostPrice"] = ((decimal)returnList[solutionIndex]).ToFix(costinginput.PriceDigit);
                    dtnr["CostPriceSource"] = "";
                    dtnr["WID"] = dr[2];
                    dtnr["DealBID"] = dr[3];
                    dtnr["IsAllot"] = dr[4];
                    dtnr["IsWorkShop"] = dr[5];
                    dtnr["IsSubcontract"] = dr[6];
                    updateTable.Rows.Add(dtnr);
                    solutionIndex++;
                }

                sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@intSID", sid);
                sqlDbParameters.Add("@PTypeCostPriceList", updateTable);
                sqlDbParameters.Add("@intWorkPeirod", workPeriod, DbType.Int32);

                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // The receive-bill prices, with their locations and flags, go to the same fill
                // procedure.
                conn.Execute("GP_Costing_WA_FillInOut", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
            }
            catch (Exception ee)
            {
                Logger.Error(ee.ToString());
                return false;
            }

            if (returnValue < 0)
            {
                Logger.Error(returnMsg.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 调用计算控件计算成本
        /// </summary>
        /// <param name="connectionstring"></param>
        /// <param name="sid"></param>
        /// <param name="costingInput"></param>
        /// <param name="endPeriod"></param>
        /// <returns></returns>
        public List<ReturnCostPrice> Compute(string connectionstring, int sid, List<CostingPIDInfo> costingInput, int endPeriod)
        {
            // Opens a connection and commits an empty transaction. The result is always the empty
            // list created here.
            List<ReturnCostPrice> result = new List<ReturnCostPrice>();

            using (
                    TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                        .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                        .CreateDbContext(connectionstring)
                )
            {
                conn.BeginTransaction();
                conn.Commit();
            }
            return result;
        }


        /// <summary>
        /// 退货计算完成之后回填存储过程  单据退货计算回填
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sid"></param>
        /// <param name="returnCostPriceList"></param>
        /// <returns></returns>
        public bool WriteData(string connectionString, int sid, List<ReturnCostPrice> returnCostPriceList, CostingInput costinginput)
        {
            string[] muster = new string[] { "PID", "KID", "CostPrice" };
            DataTable dataTable = new DataTable();
            foreach (string item in muster)
            {
                dataTable.Columns.Add(item);
            }
            foreach (var item in returnCostPriceList)
            {
                var dtnr = dataTable.NewRow();
                dtnr["PID"] = item.PID;
                dtnr["KID"] = item.KID;
                dtnr["CostPrice"] = item.CostPrice;
                dataTable.Rows.Add(dtnr);
            }

            try
            {
                using (
                        TelriDor.DbConnection.IDbContext conn = FrameWorks.IocInstance
                            .Resolve<TelriDor.DbConnection.IDbContextFactory>("")
                            .CreateDbContext(connectionString)
                    )
                {

                    int returnValue = 0;
                    string returnMsg = string.Empty;

                    SqlDbParameters sqlDbParameters = new SqlDbParameters();

                    sqlDbParameters.Add("@intSID", sid);
                    // The table sent is built from returnCostPriceList by ToDataTable.
                    sqlDbParameters.Add("@PTypeCostPriceList", returnCostPriceList.ToDataTable());
                    sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    conn.Execute("GP_Costing_WA_Fill", sqlDbParameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                    // An output @intReturn below 0 gives false; 0 or above gives true.
                    returnValue = sqlDbParameters.Get<int>("@intReturn");
                    returnMsg = sqlDbParameters.Get<string>("@strMsg");

                    Logger.Debug("成本重算结束回写数据" + DateTime.Now.ToShortTimeString());
                    if (returnValue < 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception ee)
            {
                // Exceptions, including connection failures, are logged and reported as false.
                Logger.Error(ee.ToString());
                return false;
            }
        }

        /// <summary>
        /// 判断矩阵主元素是否为零
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool IsMainZero(int i, ArrayList m_Matrix, int m_DIM)
        {
            // The matrix is stored row-major in a flat list, so element (r, c) is at r × m_DIM + c
            // and row i's pivot is at i × m_DIM + i. The unboxing cast requires that cell to hold
            // a decimal.
            return (decimal)m_Matrix[i * m_DIM + i] == 0;

        }

        /// <summary>
        /// 寻找主元素(在第i行,第i个—最后一个元素中)
        /// </summary>
        /// <param name="i">列数</param>
        /// <returns>主元素所在的行数</returns>
        public static int SelectMainElement(int i, ArrayList m_Matrix, int m_DIM)
        {
            // k keeps the column while i is reused as the row cursor. The loop scans column k from
            // row i downward and returns the row with the largest absolute value.
            int k = i;
            int mainRow = i;
            decimal maxElement = 0;
            for (; i < m_DIM; i++)
            {
                decimal tempValue = Math.Abs(Decimal.Parse(m_Matrix[i * m_DIM + k].ToString()));
                // A strict comparison keeps the earlier row on ties, and an all-zero column
                // returns the starting row. Example: values 1, -5, 3 from row i give row i+1.
                if (tempValue > maxElement)
                {
                    maxElement = tempValue;
                    mainRow = i;
                }
            }
            return mainRow;
        }


        /// <summary>
        /// 交换矩阵第i行与pivotRow行
        /// </summary>
        /// <param name="i">被交换行</param>
        /// <param name="pivotRow">主元素所在行</param>
        public static void SwapRow(int i, int pivotRow, ArrayList m_Matrix, int m_DIM, ArrayList m_Value)
        {
            decimal tempValue;
            // Swaps whole rows of the flat matrix together with their right-hand values, so the
            // system keeps the same solution.
            for (int j = 0; j < m_DIM; j++)
            {
                // Values are re-parsed through ToString, so every swapped cell ends up as a boxed
                // decimal whatever numeric type it held before.
                tempValue = Decimal.Parse(m_Matrix[i * m_DIM + j].ToString());
                m_Matrix[i * m_DIM + j] = Decimal.Parse(m_Matrix[pivotRow * m_DIM + j].ToString());
                m_Matrix[pivotRow * m_DIM + j] = tempValue;
            }
            tempValue = Decimal.Parse(m_Value[i].ToString());
            m_Value[i] = Decimal.Parse(m_Value[pivotRow].ToString());
            m_Value[pivotRow] = tempValue;
        }

        /// <summary>
        /// 对 从row开始 col列的所有行进行规格化处理
        /// </summary>

        public static void NormalizeRow(int row, int col, ArrayList m_Matrix, int m_DIM, ArrayList m_Value)
        {
            // Divides every row from row downward by its own entry in column col. Each row with a
            // nonzero entry there then has exactly 1 in that column, which RowElimination relies
            // on. Rows with 0 in that column are left unchanged.
            for (; row < m_DIM; row++)
            {
                decimal divisor = Decimal.Parse(m_Matrix[row * m_DIM + col].ToString());//主元素
                decimal k = 1.0M;
                divisor = divisor * k;
                if (divisor != 0)
                {
                    //规格化系数矩阵
                    for (int i = col; i < m_DIM; i++)
                    {
                        // Only columns from col onward are divided. The row's right-hand value is
                        // divided by the same entry so the equation keeps its solution.
                        m_Matrix[row * m_DIM + i] = Decimal.Parse(m_Matrix[row * m_DIM + i].ToString()) / divisor;
                    }
                    //规格化数值
                    m_Value[row] = Decimal.Parse(m_Value[row].ToString()) / divisor;
                }
            }
        }

        /// <summary>
        /// 行消元
        /// </summary>
        /// <param name="i">用于消去其他行的行数</param>
        /// <param name="j">进行消元的行数</param>
        /// <returns></returns>
        public static void RowElimination(int i, int j, ArrayList m_Matrix, int m_DIM, ArrayList m_Value)
        {
            // After NormalizeRow, rows i and j both hold 1 in column i. Subtracting row i from row
            // j then clears that column in row j. Example: [1, 2 | 3] and [1, 3 | 4] give [0, 1 |
            // 1].
            int iRow = i * m_DIM;
            int jRow = j * m_DIM;

            // A row that already has 0 in column i was not normalized and is left alone. This
            // keeps the subtraction from adding a nonzero entry there.
            if (Decimal.Parse(m_Matrix[jRow + i].ToString()) != 0)
            {
                for (int k = 0; k < m_DIM; k++)
                {
                    m_Matrix[jRow + k] = Decimal.Parse(m_Matrix[jRow + k].ToString()) - Decimal.Parse(m_Matrix[iRow + k].ToString());
                }
                m_Value[j] = Decimal.Parse(m_Value[j].ToString()) - Decimal.Parse(m_Value[i].ToString());
            }
        }

        /// <summary>
        /// Solves m_Matrix · x = m_Value by forward elimination without row swaps, then
        /// back-substitution, overwriting both lists in place. Solutions are stored on the matrix
        /// diagonal as they are found and returned as a new list. Example: [[2, 4], [1, 3]] with
        /// values [6, 4] becomes [[1, 2], [0, 1]] with [3, 1], giving x1 = 1 and x0 = 3 − 2·1 = 1.
        /// </summary>
        public static ArrayList Resolve(ArrayList m_Matrix, int m_DIM, ArrayList m_Value, CostingInput costinginput)
        {
            //检查是否是n×（n+1）
            if (m_Matrix.Count / m_DIM != m_DIM || !(m_Value.Count == m_DIM))
            {
                throw new ArgumentException("不是符合条件的输入数据！");
            }

            // The last row needs no elimination pass. A column whose pivot is 0 is skipped
            // entirely, and that row's unknown later solves to 0.
            for (int i = 0; i < m_DIM - 1; i++)
            {
                //如果当前主元素不等于0
                if (!IsMainZero(i, m_Matrix, m_DIM))
                {
                    NormalizeRow(i, i, m_Matrix, m_DIM, m_Value);
                    for (int j = i + 1; j < m_DIM; j++)
                    {
                        RowElimination(i, j, m_Matrix, m_DIM, m_Value);
                    }
                }
            }


            // The last unknown is its value divided by its pivot, or 0 when the pivot is 0. It is
            // written into the diagonal cell, where the back-substitution loop reads it.
            if (Decimal.Parse(m_Matrix[(m_DIM - 1) * m_DIM + m_DIM - 1].ToString()) != 0)
            {
                m_Matrix[(m_DIM - 1) * m_DIM + m_DIM - 1] = Decimal.Parse(m_Value[m_DIM - 1].ToString()) / (Decimal.Parse(m_Matrix[(m_DIM - 1) * m_DIM + m_DIM - 1].ToString()) * 1.0M);

            }
            else
            {
                m_Matrix[(m_DIM - 1) * m_DIM + m_DIM - 1] = 0;
            }

            // Each earlier unknown subtracts the terms of later unknowns, whose solutions now sit
            // in their diagonal cells. That is why the rows must be solved from last to first.
            for (int i = m_DIM - 2; i >= 0; i--)
            {
                decimal decValue = 0;
                for (int j = i + 1; j < m_DIM; j++)
                {
                    decValue = decValue + Decimal.Parse(m_Matrix[i * m_DIM + j].ToString()) * Decimal.Parse(m_Matrix[j * m_DIM + j].ToString());
                }
                // A zero diagonal gives 0 for that unknown instead of dividing. After
                // normalization a nonzero diagonal is 1, so the division leaves the value
                // unchanged.
                if (Decimal.Parse(m_Matrix[i * m_DIM + i].ToString()) != 0)
                {
                    m_Matrix[i * m_DIM + i] = (Decimal.Parse(m_Value[i].ToString()) - decValue) / (Decimal.Parse(m_Matrix[i * m_DIM + i].ToString()) * 1.0M);
                }
                else
                {
                    m_Matrix[i * m_DIM + i] = 0;
                }
            }

            // Collects the diagonal, now holding the solutions, in row order and passes each
            // through ToFix with PriceDigit.
            ArrayList list = new ArrayList();
            for (int i = 0; i < m_DIM; i++)
            {
                list.Add(Decimal.Parse(m_Matrix[i * m_DIM + i].ToString()).ToFix(costinginput.PriceDigit));
            }
            return list;
        }
    }
}
