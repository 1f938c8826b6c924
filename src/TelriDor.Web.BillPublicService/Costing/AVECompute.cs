/*
 * Recalculates moving-average stock cost for one SID over a date range that a stored procedure
 * splits into time slices. Compute finds the range and reads the slices and costing options. For
 * each slice it loads bills, opening balances, item prices and stock records, prices the bills in
 * list order with DealGoodsStocks, writes them back through WriteData, and may run month-close and
 * freeze. DealGoodsStocks picks each row's price source through the isUse predicates and
 * relative-cost helpers, and keeps a running quantity and cost per stock key in the opening list.
 * RecordUserLog writes progress rows only while the static dealThread._newGUID is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web;
using TelriDor.Web.Logger;
using TelriDor.Repository;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Castle.Windsor;
using AutoMapper;
using TelriDor.Web.Core.NumericCalculator;
using Galbenia.Web.Script;


namespace TelriDor.Web.BillPublicService.Costing
{
   /// <summary>
   /// Costing engine registered under the name "AVE": moving-average cost over time slices.
   /// Progress and the run key are shared through static members of dealThread, so only one run can
   /// report at a time.
   /// </summary>
   [IocServiceNamedAttribute("AVE")]
    public class AVECompute:ICostingMethod, IComputeGoodsStocks, ITransientDependency
    {
        /// <summary>
        /// Passed unchanged to each helper this class creates: GetBillInfo, GetPTypePriceInfo,
        /// GetInOutStockInfo and ComputeCostPrice. No method here reads it directly.
        /// </summary>
        private readonly TelriDor.IUserIdentifier _userIdentifier;
        /// <summary>
        /// Handed to the same helpers as the identifier. Compute and RecordUserLog do not use it
        /// for their own connections. They resolve IDbContextFactory from IocInstance and open a
        /// new context from the connection string each time.
        /// </summary>
        private readonly TelriDor.DbConnection.IDbContextFactory _dbfactory;

        /// <summary>
        /// Read by the constructor to resolve a logger, and passed on to GetBillInfo when a slice
        /// loads its bills.
        /// </summary>
        private readonly   Galbenia.Dependency.IIocManager _iocManager = null;
        /// <summary>
        /// Used only by ComputeCostPrice, which receives it whenever DealGoodsStocks builds one to
        /// compute a price from the moving average.
        /// </summary>
        private readonly ICostingConfig _config;

        /// <summary>
        /// Starts as NullLogger.Instance, so the Info, Debug and Error calls throughout the class
        /// need no null check when no ILogger is registered. The constructor replaces it with the
        /// container's logger when one is registered.
        /// </summary>
        private ILogger Logger
        {
            get;
            set;
        } = NullLogger.Instance;


        /// <summary>
        /// Stores the injected services for later use by the helpers. The logger is resolved only
        /// after IsRegistered reports an ILogger, so a container without one keeps the null logger
        /// set in the property initializer.
        /// </summary>
        public AVECompute(Galbenia.Dependency.IIocManager iocManager,ICostingConfig  config,
                                 TelriDor.IUserIdentifier userIdentifier,
                                 TelriDor.DbConnection.IDbContextFactory dbfactory)
        {
            this._iocManager = iocManager;
            this._userIdentifier = userIdentifier;
            this._dbfactory = dbfactory;
            if (iocManager.IsRegistered<ILogger>())
                this.Logger = iocManager.Resolve<ILogger>();
            this._config = config;
        }

        /// <summary>
        /// Returns the time slices from the period bounds. Any database error is logged and
        /// rethrown, so Compute stops before the sum-up and completion log.
        /// </summary>
        public List<BillTimeSlice> GetTimeSlice(IDbContext conn,int sid, string BeginDate, string EndDate)
        {
            // GP_Costing_TimeSlice receives the SID and the two dates exactly as Compute built
            // them, so their text format is whatever ToString produced there. Each returned row
            // supplies a BeginDate and EndDate, which Compute turns back into strings for the
            // per-slice queries. An empty result makes Compute skip the slice loop and go straight
            // to the sum-up.
            List<BillTimeSlice> results = new List<BillTimeSlice>();
            int RetVal = 0;
            string RetMsg = string.Empty;

            try
            {
                SqlDbParameters parameters = new SqlDbParameters();

                parameters.Add("@intSID", sid);
                parameters.Add("@BeginDate", BeginDate);
                parameters.Add("@EndDate", EndDate);

                results = conn.Query<BillTimeSlice>("GP_Costing_TimeSlice", parameters, conn.Transaction, false, 3600 * 1000, CommandType.StoredProcedure).ToList();

            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.ToString());
                // A bare throw keeps the original stack trace. Because it follows the log call,
                // the error is recorded here and also reaches Compute's caller.
                throw;
            }

            // RetVal is never changed from 0, so this branch does not run.
            if (RetVal < 0)
            {
                this.Logger.Error(RetMsg.ToString());
            }

            return results;
        }

        /// <summary>
        /// Writes one progress row per run, keyed by dealThread._newGUID. Each call deletes the
        /// previous uncommitted row (Costing=0) and inserts a fresh one, so the table holds only
        /// the latest state. An empty key disables logging.
        /// </summary>
        public void RecordUserLog(string connectionstring, CostingInput costingInput,CostingUserLogParam costingLogParam)
        {
            // An empty key returns before a connection is opened. Nothing in this class sets the
            // key, and the completion branch below clears it, so after a finished run every call
            // does nothing until the key is given a value again.
            if(dealThread._newGUID=="") return;
            // Each call opens its own connection and commits at once. A progress row therefore
            // becomes visible while the caller's slice connection is still working, and it does
            // not wait on how that work ends.
            using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
            {
                // The clamp is applied to dealThread._costingProgress itself, so the shared value
                // changes, not just the copy written to the row.
                if(dealThread._costingProgress>100)
                {
                    dealThread._costingProgress = 100;
                }
                // The row's progress comes from the shared static value, not from
                // costingLogParam.CostingProgress. Callers fill in that field before each call,
                // but this method does not read it.
                int Costingprogress = dealThread._costingProgress;

                // The final "完成" row is written only at 100 percent, and nothing else is written
                // at 100. This stops a late progress row from overwriting the completion row.
                if (Costingprogress != 100 && costingLogParam.Comment == "成本计算完成") return;
                // Example: at 66 percent, a row with comment 获取InOut数据 passes both checks. At 100
                // percent the same row is dropped by this second check. A completion row sent at
                // 66 percent is dropped by the first check.
                if (Costingprogress == 100 &&   costingLogParam.Comment != "成本计算完成" ) return;
                // The delete and the insert share one transaction, so the old progress row and its
                // replacement commit together.
                DbCon.BeginTransaction();
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intSID", costingLogParam.Sid);
                parameters.Add("@strETypeID", costingInput.OperatorID);
                // Costing is written as 0 on every row this method inserts. That is the value the
                // DELETE matches, so each call replaces the row the previous call inserted under
                // the same key.
                parameters.Add("@intCosting",  0);
                parameters.Add("@intnotAllowNegativeCompute", costingLogParam.notAllowNegativeCompute );
                parameters.Add("@strCalculateRule", costingInput.ComputeMode);
                // ZeroCostCategory is fixed at 0. CalculateDate and BeginTime below both take
                // calculateBeginTime, so each row keeps the run's start time while EndTime moves
                // forward with each call.
                parameters.Add("@strZeroCostCategory", 0);
                parameters.Add("@intNearByCostPriceAfter", costingLogParam.nearByCostPriceAfter);
                parameters.Add("@intCostingOption", costingLogParam.costingOption);
                parameters.Add("@SelectExceptionCostingStrategy", costingLogParam.selectexceptioncostingstrategy);
                parameters.Add("@strExceptionCostingStrategy", costingLogParam.exceptioncostingstrategy);
                parameters.Add("@datCalculateDate", costingLogParam.calculateBeginTime);
                parameters.Add("@datBeginTime", costingLogParam.calculateBeginTime);
                parameters.Add("@datEndTime", costingLogParam.calculateEndTime);
                parameters.Add("@datBillBeginDate", costingLogParam.allBeginDate );
                parameters.Add("@datBillEndDate",  costingLogParam.allEndDate);
                parameters.Add("@IfMonthEnd", costingInput.IfMonthEnd);
                parameters.Add("@IfYearProc", costingInput.IfYearProc);
                parameters.Add("@NewGUID",dealThread._newGUID) ;
                parameters.Add("@ErrorCode", costingLogParam.ErrorCode);
                parameters.Add("@Comment", costingLogParam.Comment);
                parameters.Add("@CostingProgress", Costingprogress);

                // EID is looked up in Bas_Employee by the operator's TypeID. When no employee
                // matches, the scalar subquery yields NULL and the INSERT still supplies a row,
                // leaving the column rules to decide whether NULL is accepted.
                string sql = @"

                DELETE Costing_UserLog WHERE NewGUID=@NewGUID  AND Costing=0                 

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

                object tmps = DbCon.Execute(sql, parameters, DbCon.Transaction, null, CommandType.Text);

                DbCon.Commit();



                // Clearing the key after the completion row stops every later log call until a new
                // run sets the key again.
                if(costingLogParam.Comment == "成本计算完成")
                {
                    dealThread._newGUID ="";
                }


            }


        }

    /// <summary>
    /// Whole recalculation. Start date: the latest frozen date for this SID if that SID has any
    /// frozen row, otherwise the current period start. End date: the bill date for mode 1, otherwise
    /// the work period end, or the latest period end if that period is missing.
    /// </summary>
    public List<BillDetailEntity>  Compute(CostingInput costingInput)
        {

            // The settings are copied out of costingInput once. computeMode decides how the end
            // date is found, and the two auto flags decide whether month-close and freeze run
            // after each slice.
            string connectionstring = costingInput.connectionString;
            int sid = costingInput.SID;
            int computeMode = costingInput.ComputeMode; //计算方式
            int ifAutoFreeze = costingInput.IfAutoFreeze;//自动冻结
            int ifAutoMonthProc = costingInput.IfAutoMonthProc;//自动月结
            string allBeginDate=string.Empty;
            using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@intSID",sid);
                // The start date uses its own short-lived connection. The query returns the latest
                // FrozenDate recorded for this SID. When the SID has none, it returns StartDate
                // from the Sys_MonthProc row marked as the current period, and that row is not
                // filtered by SID.
                dynamic obj = DbCon.QueryFirstOrDefault(@"
                        IF EXISTS(
	                        SELECT _ID
	                        FROM dbo.Costing_FrozenDate
	                        WHERE SID=@intSID
                        )
                        BEGIN
	                        SELECT Max(FrozenDate) BeginDate
	                        FROM dbo.Costing_FrozenDate
	                        WHERE SID=@intSID
                        END
                        ELSE
                        BEGIN
	                        SELECT StartDate BeginDate
	                        FROM Sys_MonthProc
	                        WHERE MonthNo='本期'
                        END
	                        
                        ",Parameters);
                // Throws if the query returns no row, for example when there is no frozen date for
                // this SID and no current period.
                allBeginDate = obj.BeginDate.ToString();
            }

            string allendDate = string.Empty;
            if (computeMode == 1)
            {
                allendDate = costingInput.BillDate;
            }
            else
            {
                // WorkPeriod is read only when computeMode is not 1. Example: a WorkPeriod that
                // matches no AC_Period ID ends the range at the largest FEnd in the table, so the
                // range reaches the last period on record.
                int workperiod =  costingInput.WorkPeriod;
                using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
                {
                    SqlDbParameters Parameters = new SqlDbParameters();
                    Parameters.Add("@workPeriod", workperiod);
                    var allendDateobj = DbCon.QueryFirstOrDefault(@"
                        IF EXISTS(
	                        SELECT a.ID
	                        FROM AC_Period a
	                        WHERE  ID=@workPeriod
                        )
                        BEGIN
	                        SELECT FEnd  EndDate
	                        FROM AC_Period a
	                        WHERE  ID=@workPeriod
                        END
                        ELSE
                        BEGIN
	                       
		                    SELECT MAX(b.FEnd) EndDate
		                    FROM AC_Period b
	                        
                        END ",Parameters);
                        allendDate = allendDateobj.EndDate.ToString();
                }

            }


            //以下是获取配置项条件
            int notAllowNegativeCompute = 0;
            // These locals are the defaults for GetCostingConfig, which keeps a value whenever its
            // query throws. Most match the SQL fallbacks used when a config row is missing.
            // costingOption is the exception: it starts empty here while its SQL fallback is '1',
            // so it stays empty only when its read fails.
            int selectexceptioncostingstrategy = 0;
            int nearByCostPriceAfter = 1;
            string costingOption = string.Empty;
            string exceptioncostingstrategy = string.Empty;
            string costPriceSaleBack = "0";
            string costPriceBuyBack = "0";
            string costType = "0";
            string zerostockqtyclearcosttotal = "0";
            List<BillTimeSlice> result = new List<BillTimeSlice>();
            using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
            {
                // Slices and configuration are read once, before the loop. DealGoodsStocks rereads
                // the configuration per slice.
                result = this.GetTimeSlice(DbCon, sid, allBeginDate, allendDate.ToString());
                // costType is read as a string and later converted with Convert.ToInt16 in every
                // slice. A non-numeric 'costing' value therefore makes the first slice throw a
                // FormatException.
                this.GetCostingConfig(DbCon, ref notAllowNegativeCompute, ref selectexceptioncostingstrategy, ref nearByCostPriceAfter,
                                                    ref costingOption,ref exceptioncostingstrategy,
                                                    ref costPriceSaleBack, ref costPriceBuyBack, ref costType, ref zerostockqtyclearcosttotal);
            }



            // With no slices this empty list is never replaced, and it is what Compute returns.
            List<BillDetailEntity> BillList = new List<BillDetailEntity>();
            string beginDate = allBeginDate;
            string endDate = allendDate;
            //记录重算成本生成开始时间
            DateTime Starttime = System.DateTime.Now;
            // One CostingUserLogParam serves the whole run. Comment and calculateEndTime are
            // overwritten before each RecordUserLog call, while the range and option fields set
            // here stay fixed. ErrorCode is set only on a failed write, and the run then ends.
            CostingUserLogParam logParam = new CostingUserLogParam();
            logParam.Sid = sid;
            // allBeginDate and allEndDate always record the whole range, not the current slice.
            logParam.allBeginDate = beginDate.ToString();
            logParam.allEndDate = endDate.ToString();
            // The option values copied here come from the read before the loop. DealGoodsStocks
            // reads its own copy per slice, so a configuration change during the run can alter
            // pricing without changing what the progress rows show.
            logParam.notAllowNegativeCompute = notAllowNegativeCompute;
            logParam.nearByCostPriceAfter = nearByCostPriceAfter;
            logParam.selectexceptioncostingstrategy = selectexceptioncostingstrategy;
            logParam.exceptioncostingstrategy = exceptioncostingstrategy;
            logParam.costingOption = costingOption;
            logParam.calculateBeginTime = Starttime;
            logParam.Comment = "开始成本计算";
            logParam.calculateEndTime=Starttime;
            logParam.CostingProgress = dealThread._costingProgress; 


            // Compute does not reset dealThread._costingProgress before this first row. If the
            // shared value already stands at 100, RecordUserLog drops this row and every step row
            // after it until the completion row, because progress is only ever raised.
            RecordUserLog(connectionstring,costingInput,logParam);


            // Each slice uses a new connection and prices its own bills, starting from opening
            // balances reloaded at the slice start. A slice therefore depends on the previous
            // slice's results having been committed by WriteData.
            for (int i = 0; i < result.Count(); i++)
            {
                // Slice bounds come back as strings. The bills, stock records and both opening
                // lists below are fetched for this window, and the opening lists are read as of
                // thisBeginDate.
                string thisBeginDate = result[i].BeginDate.ToString();
                string thisEndDate = result[i].EndDate.ToString();
                // beginDate starts as allBeginDate, so it is empty here only when the start-date
                // query produced an empty string. In that case it takes the first slice's start.
                if (beginDate == string.Empty)
                {
                    beginDate = thisBeginDate;
                }

                // The last slice runs to the requested end date.
                if(i == result.Count()-1)
                {
                    endDate = allendDate;   
                }


                this.Logger.Info("AVE开始成本计算" + DateTime.Now.ToShortTimeString());
                // BeginTime and EndTime time the slice for GP_Costing_DealLog. EndTime is set
                // again after the write-back, so the logged span covers reading, pricing and
                // writing.
                DateTime BeginTime = System.DateTime.Now;
                DateTime EndTime = System.DateTime.Now;
                // One connection per slice carries the bill, opening and stock reads, the pricing
                // queries inside DealGoodsStocks, WriteData's batch transactions, and the
                // month-close and freeze steps. The deal log uses a second connection.
                using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
                {
                    GetBillInfo getBillInfo = new GetBillInfo(_iocManager,this._userIdentifier, this._dbfactory);
                    // The item list comes from the input and is the same for every slice. It is
                    // passed to the bill query, both opening queries and the write-back procedure.
                    List<CostingPIDInfo> PTypeList = costingInput.CostingPIDInfos;

                    this.Logger.Info("成本重算获取待重算单据" + DateTime.Now.ToShortTimeString());
                    // This replaces BillList on every slice, so the method returns only the last
                    // slice's rows.
                    BillList = getBillInfo.GetComputeBillInfo(DbCon, sid, PTypeList, Convert.ToInt16(costType), thisBeginDate, thisEndDate);
                    this.Logger.Info("成本重算结束获取待重算单据" + DateTime.Now.ToShortTimeString());

                    // The step comments are fixed text. RecordUserLog writes each one only while
                    // progress is below 100, and each new one replaces the previous row under the
                    // run key.
                    logParam.Comment = "获取待重算单据";
                    logParam.calculateEndTime = DateTime.Now;
                    logParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionstring,costingInput,logParam);

                    this.Logger.Info("成本重算开始获取期初数据" + DateTime.Now.ToShortTimeString());
                    List<IniDataEntity> IniDataInfos = GetIniData(DbCon, sid, PTypeList, Convert.ToInt16(costType), thisBeginDate);
                    List<OriginalIniDataEntity> OriginalIniDataInfos = GetOriginalIniData(DbCon, sid, PTypeList, Convert.ToInt16(costType), thisBeginDate);
                    this.Logger.Info("成本重算结束获取期初数据" + DateTime.Now.ToShortTimeString());



                    this.Logger.Info("成本重算开始获取INOUT数据" + DateTime.Now.ToShortTimeString());

                    logParam.Comment = "获取期初";
                    logParam.calculateEndTime = DateTime.Now;
                    logParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionstring,costingInput,logParam);

                    List<PTypePriceEntity> ptypepriceInfos = new List<PTypePriceEntity>();
                    // Keep one price lookup per (SID, PID) and one stock lookup per (SID, PID,
                    // KID). Allot-stock rows are left out of the stock lookup.
                    BillList.ForEach(item => ptypepriceInfos.Add(new PTypePriceEntity() { SID = costingInput.SID, PID = item.PID }));
                    // Example: three bill rows for PID 7 and one for PID 9 leave two entries,
                    // (SID, 7) and (SID, 9). GroupBy keeps the first entry of each group, in the
                    // order the keys were first seen.
                    ptypepriceInfos = ptypepriceInfos.GroupBy(item => new { item.SID, item.PID }).Select(g => g.First()).ToList();
                    GetPTypePriceInfo getPriceInfo = new GetPTypePriceInfo(this._userIdentifier, this._dbfactory);
                    // DealGoodsStocks searches the returned list by PID and SID. A PID with no
                    // entry in it gives that row a null ptypeItem, which is then passed on to the
                    // price computation.
                    ptypepriceInfos = getPriceInfo.GetPTypePrice(DbCon, ptypepriceInfos);


                    List<InOutStockEntity> inoutstockInfos = new List<InOutStockEntity>();
                    BillList.Where(item => item.AllotStock == 0).ToList().ForEach(item => inoutstockInfos.Add(new InOutStockEntity() { SID = costingInput.SID, PID = item.PID, KID = item.KID }));
                    // Example: two rows for PID 7 in warehouse 1 and one row for PID 7 in
                    // warehouse 2 give two stock lookups, one for each (SID, PID, KID) key.
                    inoutstockInfos = inoutstockInfos.GroupBy(item => new { item.SID, item.PID, item.KID }).Select(g => g.First()).ToList();
                    GetInOutStockInfo getInOutStockInfo = new GetInOutStockInfo(this._userIdentifier, this._dbfactory);

                    // Stock records are fetched for the slice window. DealGoodsStocks passes them
                    // to the price computation and writes each row's new cost into the matching
                    // record.
                    inoutstockInfos = getInOutStockInfo.GetInOutStock(DbCon, inoutstockInfos, thisBeginDate,thisEndDate );

                    this.Logger.Info("成本重算结束获取INOUT数据" + DateTime.Now.ToShortTimeString());


                    this.Logger.Info("成本重算开始处理页面成本计算" + DateTime.Now.ToShortTimeString());

                    logParam.Comment = "获取InOut数据";
                    logParam.calculateEndTime = DateTime.Now;
                    logParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionstring,costingInput,logParam);

                    // DealGoodsStocks changes the list it is given and returns that same list. It
                    // also updates IniDataInfos in place and appends new balance keys to it.
                    BillList = DealGoodsStocks(DbCon, sid, BillList, IniDataInfos, ptypepriceInfos, inoutstockInfos, Convert.ToInt16(costType), OriginalIniDataInfos, costingInput);
                    this.Logger.Info("成本重算结束页面成本计算" + DateTime.Now.ToShortTimeString());


                    logParam.Comment = "处理库存";
                    logParam.calculateEndTime = DateTime.Now;
                    logParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionstring,costingInput,logParam);


                    string errorStr = string.Empty;
                    // A failed write is logged and then ends the run, so no later step works on
                    // missing results.
                    bool isSuccess = this.WriteData(DbCon, BillList, PTypeList, costingInput, ref errorStr);
                    this.Logger.Info("成本重算结束回写" + DateTime.Now.ToShortTimeString());
                    if (isSuccess)
                    {
                        logParam.Comment = "回写成功！";

                    }
                    else
                    {
                        // When the procedure returned a negative code rather than throwing,
                        // WriteData leaves errorStr empty. The failure row and the exception then
                        // carry only the failure comment.
                        logParam.Comment = "回写失败！";
                        logParam.ErrorCode = errorStr;
                    }
                    logParam.calculateEndTime = DateTime.Now;
                    logParam.CostingProgress = dealThread._costingProgress;
                    RecordUserLog(connectionstring,costingInput,logParam);
                    if (!isSuccess)
                    {
                        // The exception leaves Compute before the deal log, month-close, progress
                        // update and sum-up. dealThread._newGUID stays set and progress keeps its
                        // last value, so a later RecordUserLog call under the same key still
                        // replaces this run's row.
                        throw new Exception(logParam.Comment + errorStr);
                    }

                    EndTime = System.DateTime.Now;
                    // The deal log has its own connection and transaction and is committed per
                    // slice. A slice's log row is therefore kept even when a later slice fails.
                    using (var Cdb = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
                    {
                        Cdb.BeginTransaction();
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@intSID", sid);
                        parameters.Add("@strETypeID", costingInput.OperatorID);
                        parameters.Add("@intCosting",  0);
                        // computeMode is passed as @strCalculateRule, and the call time is passed
                        // as a string for @datCalculateDate. The slice bounds go in as the bill
                        // dates, so there is one log row per slice rather than one for the whole
                        // range.
                        parameters.Add("@strCalculateRule", computeMode);
                        parameters.Add("@strExceptionCostingStrategy", exceptioncostingstrategy);
                        parameters.Add("@datCalculateDate", System.DateTime.Now.ToString());
                        parameters.Add("@datBeginTime", BeginTime);
                        parameters.Add("@datEndTime", EndTime);
                        parameters.Add("@datBillBeginDate", thisBeginDate);
                        parameters.Add("@datBillEndDate", thisEndDate);


                        //更改写超时时间
                        Cdb.Execute("GP_Costing_DealLog", parameters, Cdb.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                        Cdb.Commit();
                    }


                    //自动月结
                    
                    if (ifAutoMonthProc == 1 && costingInput.Costing == 0)
                    {
                        // Month-close is attempted after each slice, not once per run, whenever
                        // IfAutoMonthProc is 1 and Costing is 0. It runs on the slice connection.
                        SqlDbParameters parameters = new SqlDbParameters();

                        parameters.Add("@billdate", thisEndDate);
                        parameters.Add("@costingOption", costingOption);

                        
                        // A period ID is returned only when all three conditions hold. The period
                        // ends in the same year and month as the slice end. No Sys_MonthProc row
                        // other than the current one has the same bounds. No RedWord 0 record in
                        // that month falls after the slice end's day, judged by BillDate when
                        // costingOption is '1' and by PostTime otherwise. Example: a slice ending
                        // on day 20 closes nothing if a record exists on day 25.
                        object tmp = DbCon.QueryFirstOrDefault(@"
	                        SELECT a.ID
                            FROM AC_Period a
                            WHERE  YEAR(a.Fend)=YEAR(@billdate) AND MONTH(a.Fend)=Month(@billdate)
                            AND NOT EXISTS(
	                            SELECT b.SID
	                            FROM Sys_MonthProc b
	                            WHERE b.StartDate=a.FBegin AND b.EndDate=a.FEnd
                                AND b.MonthNo<>'本期'
                            )
                            AND NOT EXISTS(
                                SELECT c.BillNumberID
                                FROM V_InOutStockTable c
                                WHERE c.RedWord=0 
                                AND 
                                (
                                  (@costingOption='1' AND  YEAR(c.BillDate)=Year(@billDate) AND Month(c.BillDate)=Month(@billdate) AND DAY(c.BillDate)>DAY(@billdate) )
                                  OR (@costingOption<>'1' AND  YEAR(c.PostTime)=Year(@billDate) AND Month(c.PostTime)=Month(@billdate) AND DAY(c.PostTime)>DAY(@billdate) )
                                )
                            )
                         ", parameters);


                        // A null result skips the month-close procedure for this slice. A later
                        // slice that ends after the month's last record can still satisfy the
                        // query.
                        if (tmp!=null)
                        {
                            int returnVal = 0;
                            string returnMsg = string.Empty;
                            SqlDbParameters parameters1 = new SqlDbParameters();
                            parameters1.Add("@intSID", sid);
                            parameters1.Add("@chvComment", "月结存");
                            parameters1.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                            parameters1.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);


                            //更改写超时时间
                            DbCon.Execute ( "Gp_InsertMonthProc", parameters1,DbCon.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                            // The returned code and message are read but not acted on.
                            returnVal = parameters1.Get<int>("@intReturn");
                            returnMsg =parameters1.Get<string>("@strMsg");


                        }

                        //自动冻结
                        if (ifAutoFreeze == 1 && Convert.ToInt16(costType) == 0)
                        {
                            // The freeze sits inside the month-close block. It therefore needs
                            // IfAutoMonthProc 1 and Costing 0 as well as IfAutoFreeze 1 and
                            // costType 0. It runs whether or not the month-close query found a
                            // period.
                            SqlDbParameters parameters2 = new SqlDbParameters();
                            parameters2.Add("@sid", sid);
                            parameters2.Add("@frozedate", thisEndDate);
                            // The freeze date is the slice end, passed as the string that came
                            // from GetTimeSlice.
                            DbCon.ExecuteNonQueryProcedure("Gp_FrozeBusiness", parameters2,DbCon.Transaction);
                        }
                    }

                }
                // Progress = finished slices / total × 100, and it only moves up. Example: slice 2
                // of 3 gives 66.
                if (dealThread._costingProgress < Convert.ToInt16((i + 1) * 1.0 / result.Count() * 100))
                {
                    // Convert.ToInt16 rounds the double to the nearest integer, sending halves to
                    // the even number, rather than truncating. Example: 2 of 3 slices gives 66.67,
                    // stored as 67. 1 of 8 gives 12.5, stored as 12.
                    dealThread._costingProgress = Convert.ToInt16((i + 1) * 1.0 / result.Count() * 100);

                }

                if(dealThread._costingProgress>100)
                {
                    dealThread._costingProgress = 100;
                }

                // This row records how far the run has got. RecordUserLog drops it once progress
                // reaches 100, because only the completion row may be written at 100. Example: the
                // last of 3 slices gives 100, so no 计算到100 row is stored.
                logParam.Comment = "计算到" + dealThread._costingProgress.ToString();
                logParam.calculateEndTime = DateTime.Now;
                logParam.CostingProgress = dealThread._costingProgress;
                RecordUserLog(connectionstring,costingInput,logParam);

                this.Logger.Info("成本重算结束页面成本计算到" + dealThread._costingProgress.ToString() + "  " + DateTime.Now.ToShortTimeString());




            }

            // Sum-up runs once after all slices, even when there were none.
            using (var DbCon = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionstring))
            {

                // The sum-up runs in its own transaction after the loop. An exception in any slice
                // leaves Compute first, so the sum-up does not run after a failed slice.
                DbCon.BeginTransaction();
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intSID", sid);
                DbCon.Execute("GP_Costing_sumUp", parameters, DbCon.Transaction, 3600 * 1000, CommandType.StoredProcedure);
                DbCon.Commit();
            }

            //记录重算成本生成结束时间
            DateTime Endtime = System.DateTime.Now;

            
            logParam.Comment = "成本计算完成";
            logParam.calculateEndTime = DateTime.Now;
            // Progress is forced to 100 before the completion row is logged, because RecordUserLog
            // accepts that comment only at 100. That call then clears dealThread._newGUID.
            dealThread._costingProgress = 100;
            logParam.CostingProgress = dealThread._costingProgress;
            RecordUserLog(connectionstring,costingInput,logParam);



            this.Logger.Info("成本重算完成" + DateTime.Now.ToShortTimeString());

            if (result.Count() == 0)
            {
                dealThread._costingProgress = 100;
            }

            return BillList;
        }

        /// <summary>
        /// Sends priced rows to GP_Costing_FillInOutStockTable in batches of about 10,000, each in
        /// its own transaction. An earlier batch stays committed if a later one fails. It returns
        /// false on the first error code below 0 or on an exception.
        /// </summary>
        private bool WriteData(IDbContext conn, List<BillDetailEntity> BillList, List<CostingPIDInfo> PTypeList, CostingInput costinginput, ref string errorStr)
        {

            this.Logger.Debug("成本重算开始回写数据" + DateTime.Now.ToShortTimeString());
            int sid = costinginput.SID;
            // CalculateDate comes from the input rather than the slice, so every batch of every
            // slice is sent with the same date.
            DateTime CalculateDate = costinginput.CalculateDate;
            errorStr = string.Empty;





            // The same names are reused to rebuild the table after each flush, so a batch table
            // always has these columns in this order.
            string[] columnNames = new string[]
            {
                "BillType","BillNumberID","ID","InOrOut","Qty","CostPrice","CostTotal","AllotStock","CostPriceSource","IsWorkShop","IsSubcontract","ReceiveCount"
            };
            // Columns.Add(name) creates string-typed columns, so every value assigned below is
            // stored in the table as text.
            DataTable insertTable = new DataTable();


            foreach (string columnName in columnNames)
            {
                insertTable.Columns.Add(columnName);
            }

            // i drives the cut test and is stepped back while a bill continues. j counts every row
            // seen and tells when the last row has arrived.
            int i = 0;
            int j = 0;

            // Holds the previous row's BillNumberID during the cut test, because it is overwritten
            // only after that test.
            long temBillnumberid = 0;

            bool isEnding = false;
            foreach (BillDetailEntity item in BillList)
            {
                i++;
                j++;

                DataRow row = insertTable.NewRow();


                // A batch is cut at every 10,000th row, but never between rows of the same
                // BillNumberID. On a match, i is stepped back so the cut is tried again on the
                // next row, which keeps a bill within one batch.
                if (i % 10000 == 0 && j < BillList.Count)
                {
                    //判断billnumberid是否相同

                    if (item.BillNumberID != temBillnumberid)
                    {
                        // Example: rows 9,999 and 10,000 share a bill, so at row 10,000 i drops
                        // back to 9,999. Row 10,001 brings i back to 10,000. If its bill differs
                        // from row 10,000's, rows 1 to 10,000 are sent here, and row 10,001 starts
                        // the next table.
                        try
                        {
                            int RetVal = 0;
                            string RetMsg = string.Empty;
                            SqlDbParameters parameters = new SqlDbParameters();
                            parameters.Add("@intSID", sid);
                            // The item list is converted and sent again with each batch, alongside
                            // that batch's rows.
                            parameters.Add("@PTypeList", PTypeList.ToDataTable());
                            parameters.Add("@AllCalculatedBill", insertTable);
                            parameters.Add("@datCalculateDate", CalculateDate);

                            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                            // These Debug lines write a script-like trace of the call to the log
                            // and execute nothing.
                            this.Logger.Debug(" declare @p5 int ");
                            this.Logger.Debug(" set @p5 = 0");
                            this.Logger.Debug("declare @p6 nvarchar(4000)");
                            this.Logger.Debug("set @p6 = N''");
                            this.Logger.Debug("exec GP_Costing_FillInOutStockTable @intSID = 2,@PTypeList = @p2,@AllCalculatedBill = @p3,@datCalculateDate = '" + CalculateDate + "', @intReturn = @p5 output,@strMsg = @p6 output select @p5, @p6");


                            //更改写超时时间
                            conn.BeginTransaction();
                            // Each batch gets its own transaction on the slice connection. The
                            // output parameters are read after Execute returns.
                            conn.Execute("GP_Costing_FillInOutStockTable", parameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);




                            RetVal = parameters.Get<int>("@intReturn");
                            RetMsg = parameters.Get<string>("@strMsg");
                            this.Logger.Debug("成本重算结束回写数据" + DateTime.Now.ToShortTimeString());

                            // A negative return code rolls back this batch and returns false with
                            // errorStr still empty. Batches sent earlier in this call stay
                            // committed.
                            if (RetVal < 0)
                            {
                                conn.Rollback();
                                return false;
                            }
                            conn.Commit();

                        }
                        catch (Exception ex)
                        {
                            this.Logger.Error(ex.ToString());

                            // errorStr receives the full exception text, stack trace included.
                            // Compute stores it as ErrorCode and appends it to the exception it
                            // throws.
                            errorStr = ex.ToString();
                            return false;
                        }


                        insertTable = new DataTable();
                        // A row created from the old table before the flush is discarded and
                        // replaced here, so it does not join the new batch with the wrong schema.
                        row = insertTable.NewRow();
                        foreach (string columnName in columnNames)
                        {
                            insertTable.Columns.Add(columnName);
                        }
                        isEnding = false;

                    }
                    else
                    {
                        isEnding = false;
                        i = i - 1;
                    }



                }
                else
                {
                    // Only the last row triggers the final flush. An empty list sends nothing and
                    // returns true.
                    if (j == BillList.Count)
                    {
                        isEnding = true;
                    }
                }

                // Each table row mirrors one priced bill line. InOrOut is sent as 1 or 0, and a
                // null CostPriceSource is sent as an empty string.
                row["BillType"] = item.BillType;   //单据类型
                row["BillNumberID"] = item.BillNumberID; //单据号标识
                temBillnumberid = item.BillNumberID;
                row["ID"] = item.ID;  //内码
                if (item.InOrOut == false)
                {
                    row["InOrOut"] = 0;
                }
                else
                {
                    row["InOrOut"] = 1;
                }
                row["Qty"] = item.Qty;
                // Price and total are rounded here to the digits given by the input.
                row["CostPrice"] = item.CostPrice.ToFix ( costinginput.PriceDigit);
                row["CostTotal"] = item.CostTotal.ToFix(costinginput.TotalDigit);
                row["AllotStock"] = item.AllotStock;
                row["CostPriceSource"] = item.CostPriceSource ?? string.Empty;

                row["IsWorkShop"] = item.IsWorkShop;
                // The column was added as "IsSubcontract". DataRow lookup by name falls back to a
                // case-insensitive match, so this spelling reaches the same column.
                row["IsSubContract"] = item.IsSubcontract;
                row["ReceiveCount"] = item.ReceiveCount;


                insertTable.Rows.Add(row);


                // The final flush sends everything collected since the last cut, including this
                // row. Example: 25,000 rows whose bills never straddle a cut go out as 9,999,
                // 10,000 and 5,001 rows, because each cut happens before the current row is added.
                if (isEnding)
                {

                    try
                    {
                        int RetVal = 0;
                        string RetMsg = string.Empty;
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@intSID", sid);
                        parameters.Add("@PTypeList", PTypeList.ToDataTable());
                        parameters.Add("@AllCalculatedBill", insertTable);
                        parameters.Add("@datCalculateDate", CalculateDate);



                        parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                        parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                        //更改写超时时间
                        conn.BeginTransaction();
                        conn.Execute("GP_Costing_FillInOutStockTable", parameters, conn.Transaction, 3600 * 1000, CommandType.StoredProcedure);

                        RetVal = parameters.Get<int>("@intReturn");
                        RetMsg = parameters.Get<string>("@strMsg");
                        this.Logger.Debug("成本重算结束回写数据" + DateTime.Now.ToShortTimeString());

                        if (RetVal < 0)
                        {
                            conn.Rollback();
                            return false;
                        }
                        conn.Commit();

                    }
                    catch (Exception ex)
                    {
                        this.Logger.Error(ex.ToString());
                        errorStr = ex.ToString();
                        return false;
                    }
                }

            }
            return true;
        }



        /// <summary>
        /// Loads costing options from Sys_UserConfig. Each option is read separately, and a failing
        /// read logs the error and keeps the caller's preset default.
        /// </summary>
        public void GetCostingConfig(IDbContext conn, ref int notAllowNegativeCompute, ref int selectexceptioncostingstrategy, ref int nearByCostPriceAfter, ref string costingOption, ref string exceptioncostingstrategy
                                                         , ref string costPriceSaleBack, ref string costPriceBuyBack, ref string costType, ref string zerostockqtyclearcosttotal)
        {

            // Each option has its own try block, so one failing query does not stop the rest. The
            // value queries take no parameters. An existing config row with a NULL Value gives the
            // same default as a missing row.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                notAllowNegativeCompute = conn.ExecuteScalar<int>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='NotAllowNegativeCompute')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,0) Value FROM Sys_UserConfig WHERE ConfigName='NotAllowNegativeCompute'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT 0 Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }






            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                selectexceptioncostingstrategy = conn.ExecuteScalar<int>(@"
                    IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='selectexceptioncostingstrategy')
                    BEGIN
                        SELECT ISNULL(Value,0) Value FROM Sys_UserConfig WHERE ConfigName='selectexceptioncostingstrategy'
                    END
                    ELSE
                    BEGIN
                        SELECT 0 Value
                    END ", parameters);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.ToString());
            }




            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // NearbyCostPriceAfter defaults to 1, not 0, when it is absent. DealGoodsStocks
                // passes it to each price computation.
                nearByCostPriceAfter = conn.ExecuteScalar<int>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='NearbyCostPriceAfter')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,1) Value FROM Sys_UserConfig WHERE ConfigName='NearbyCostPriceAfter'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT 1 Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }



            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // CostingOption decides whether the queries in this class order and compare
                // records by BillTime or BillDate (when it is '1') or by PostTime (for any other
                // value).
                costingOption = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='CostingOption')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'1') Value FROM Sys_UserConfig WHERE ConfigName='CostingOption'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '1' Value
                                                            END", parameters);

            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }






            // Joins the strategy names in ShowOrder, separated by '|', and drops the leading
            // separator. No rows gives an empty string.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                exceptioncostingstrategy = conn.ExecuteScalar<string>(@"
                        DECLARE 
	                        @exceptioncostingstrategy	NVARCHAR(MAX)
	
                        SELECT @exceptioncostingstrategy=''
	
                        SELECT @exceptioncostingstrategy+='|'+PriceName
                        FROM Sys_Userconfig_ExceptionCostingStrategy
                        ORDER BY ShowOrder

                        SELECT @exceptioncostingstrategy=SUBSTRING(@exceptioncostingstrategy,2,LEN(@exceptioncostingstrategy))

                        SELECT @exceptioncostingstrategy exceptioncostingstrategy
                ", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }


            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The buy-back and sale-back switches are compared with the string "1", and
                // buy-back also with "0", by the isUse predicates. Any other text counts as
                // neither.
                costPriceBuyBack = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='costpricebuyback')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='costpricebuyback'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }



            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                costPriceSaleBack = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='costpricesaleback')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='costpricesaleback'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }



            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // 'costing' becomes the costType that Compute converts to a number. It must be 0
                // for auto freeze, and it is passed as the costing method to the bill, opening and
                // pricing calls.
                costType = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='costing')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='costing'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }



            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // DealGoodsStocks compares this with "1" to decide whether types 6 and 161 also
                // clear the remaining cost when stock reaches zero.
                zerostockqtyclearcosttotal = conn.ExecuteScalar<string>(@" IF EXISTS(SELECT Value FROM Sys_UserConfig WHERE ConfigName='zerostockqtyclearcosttotal')
                                                            BEGIN
	                                                            SELECT ISNULL(Value,'0') Value FROM Sys_UserConfig WHERE ConfigName='zerostockqtyclearcosttotal'
                                                            END
                                                            ELSE
                                                            BEGIN
	                                                            SELECT '0' Value
                                                            END", parameters);
            }
            catch (Exception ex)
            {

                this.Logger.Error(ex.ToString());
            }

        }
        #region 处理库存部分
        /// <summary>
        /// 调拨退仓出库成本计算
        /// </summary>
        public void DealAllotBackOut(IDbContext conn,CostingInput costinginput,string costingOption, long moveBillNumberID, int moveBillType, long moveBillID, decimal qty, decimal oldCostPrice, decimal oldCostTotal, BillDetailEntity relativeMovebillInfo,ref decimal costPrice, ref decimal costTotal)
        {
            // Prices a return leaving stock from the bill it was moved with. A row already in the
            // list comes first: its MoveBjPrice when the move bill is type 21, otherwise its
            // CostPrice, plus its negated CostTotal when the quantity is exactly opposite. Without
            // a listed row, the database is queried. If that finds nothing, the row keeps the
            // price and total passed in as old values. Example: qty −3 against a listed row of qty
            // 5 at price 10.40 gives −31.20.
            if (relativeMovebillInfo != null)
            {
                //单据类型  转班类型
                if (moveBillType == 21)
                {
                    costPrice = relativeMovebillInfo.MoveBjPrice;
                }
                else
                {
                    costPrice = relativeMovebillInfo.CostPrice;
                }

                // An exact opposite quantity reuses the negated source total so the pair nets to
                // zero without rounding drift.
                if (qty == -1 * relativeMovebillInfo.Qty)
                {
                    costTotal = -1 * relativeMovebillInfo.CostTotal;
                }
                else
                {
                    costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                }
            }
            else
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", moveBillNumberID);
                parameters.Add("@intBillType",moveBillType);
                parameters.Add("@intID", moveBillID);
                parameters.Add("@costingOption", costingOption);

                IHashObject hashObject;
                //第一种 退仓单原始出库来源 Main_InOutStockTable
                if (moveBillType == 17)
                {
                    // For type 17, V_InOutStockTable supplies the inbound, non-allot record of
                    // that line, the earliest by BillTime when costingOption is 1 and by PostTime
                    // otherwise. Other types read the price and total directly from
                    // Bill_MoveBjBill.
                    hashObject  = conn.SelectFirstRow(@"SELECT  TOP 1   CostPrice,Qty,CostTotal FROM V_InOutStockTable
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID AND AllotStock=0 AND InOrOut=1
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)
                                    ", parameters);


                }
                else
                {
                    hashObject  = conn.SelectFirstRow(@"SELECT  TOP 1   Price AS costprice,Qty,Total AS CostTotal  FROM Bill_MoveBjBill
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                    
                                    ", parameters);

                }

                if (hashObject != null)
                {
                    costPrice = hashObject.GetValue  < decimal>("costprice");

                    if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                    {
                        costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                    }
                    else
                    {
                        costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                    }
                }
                else
                {
                    costPrice = oldCostPrice;
                    costTotal = oldCostTotal;
                }

            }
        }


        /// <summary>
        /// 退仓单到非调拨仓库的情况
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="costinginput"></param>
        /// <param name="costingOption"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <param name="qty"></param>
        /// <param name="oldCostPrice"></param>
        /// <param name="oldCostTotal"></param>
        /// <param name="relativeBillInfo"></param>
        /// <param name="costPrice"></param>
        /// <param name="costTotal"></param>
        public void DealAllotBackIntoStock(IDbContext conn, CostingInput costinginput, string costingOption, long  billNumberID, int billType, long billID, decimal qty, decimal oldCostPrice, decimal oldCostTotal, BillDetailEntity relativeBillInfo,ref decimal costPrice, ref decimal costTotal)
        {
            // Follows the same pattern as DealAllotBackOut for a return coming into stock. The
            // listed partner's CostPrice is tried first, then the earliest inbound non-allot
            // record in V_InOutStockTable, then the old values. Callers pass the move bill's keys,
            // so the database lookup searches that bill rather than the current one.
            if (relativeBillInfo != null)
            {
                costPrice = relativeBillInfo.CostPrice;

                if (qty == -1 * relativeBillInfo.Qty)
                {
                    costTotal = -1 * relativeBillInfo.CostTotal;
                }
                else
                {
                    costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                }
            }
            else
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", billNumberID);
                parameters.Add("@intBillType", billType);
                parameters.Add("@intID", billID);

                parameters.Add("@costingOption", costingOption);

                //第一种 退仓单原始出库来源 Main_InOutStockTable

                IHashObject  hashObject = conn.SelectFirstRow(@"SELECT  TOP 1   costprice,Qty,CostTotal FROM V_InOutStockTable
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID AND AllotStock=0 AND InOrOut=1
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)", parameters);

                if (hashObject != null)
                {
                    costPrice = hashObject.GetValue<decimal>("costprice");

                    if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                    {
                        costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                    }
                    else
                    {
                        costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                    }
                }
                else
                {
                    costPrice = oldCostPrice;
                    costTotal = oldCostTotal;
                }

            }
        }

        /// <summary>
        /// 退仓到调拨仓的情况
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="costinginput"></param>
        /// <param name="costingOption"></param>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <param name="billID"></param>
        /// <param name="qty"></param>
        /// <param name="oldCostPrice"></param>
        /// <param name="oldCostTotal"></param>
        /// <param name="relativeBillInfo"></param>
        /// <param name="costPrice"></param>
        /// <param name="costTotal"></param>
        public void DealAllotBackIntoAllotStock(IDbContext conn, CostingInput costinginput, string costingOption, long billNumberID, int billType, long billID, decimal qty, decimal oldCostPrice, decimal oldCostTotal, BillDetailEntity relativeBillInfo,ref decimal costPrice, ref decimal costTotal)
        {

            //单据类型  也可能是【零售退仓单】
            if (billType == (int)BillType.ALLOT_VCHTYPE)
            {
                // The branch is chosen by the bill type passed in, which callers fill with the
                // move bill's type. For the allot voucher type, the partner's CostPrice and
                // CostTotal are used, or else the earliest inbound record with AllotStock 1. For
                // other types, the partner's MoveBjPrice and MoveBjTotal are used, or else Price
                // and Total from Bill_MoveBjBill. With neither source, the old values stay.
                if (relativeBillInfo != null)
                {
                    costPrice = relativeBillInfo.CostPrice;

                    if (qty == -1 * relativeBillInfo.Qty)
                    {
                        costTotal = -1 * relativeBillInfo.CostTotal;
                    }
                    else
                    {
                        costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                    }
                }
                else
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@intBillNumberID", billNumberID);
                    parameters.Add("@intBillType", billType);
                    parameters.Add("@intID", billID);

                    parameters.Add("@costingOption", costingOption);

                    //第二种 退仓单进调拨仓 InOutStockTable         AllotStock=1

                    IHashObject  hashObject = conn.SelectFirstRow(@"SELECT  TOP 1   costprice,Qty,CostTotal FROM V_InOutStockTable
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID AND AllotStock=1 AND InOrOut=1
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)", parameters);


                    if (hashObject != null)
                    {
                        costPrice = hashObject.GetValue<decimal>("costprice");

                        if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                        {
                            costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                        }
                        else
                        {
                            costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                        }
                    }
                    else
                    {
                        costPrice = oldCostPrice;
                        costTotal = oldCostTotal;
                    }

                }
            }
            else
            {
                if (relativeBillInfo != null)
                {
                    costPrice = relativeBillInfo.MoveBjPrice;
                    if (qty == -1 * relativeBillInfo.Qty)
                    {
                        costTotal = -1 * relativeBillInfo.MoveBjTotal;
                    }
                    else
                    {
                        costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                    }
                }

                else
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@intBillNumberID", billNumberID);
                    parameters.Add("@intBillType", billType);
                    parameters.Add("@intID", billID);

                    parameters.Add("@costingOption", costingOption);

                    IHashObject   hashObject = conn.SelectFirstRow(@"SELECT  TOP 1   Price,Qty,Total FROM Bill_MoveBjBill
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)", parameters);

                    if (hashObject != null)
                    {
                        costPrice = hashObject.GetValue<decimal>("price");

                        if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                        {
                            costTotal = -1 * hashObject.GetValue<decimal>("total");
                        }
                        else
                        {
                            costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                        }
                    }
                    else
                    {
                        costPrice = oldCostPrice;
                        costTotal = oldCostTotal;
                    }
                }
            }
        }


        /// <summary>
        /// 汇总货品库存信息
        /// </summary>
        public List<BillDetailEntity> DealGoodsStocks(IDbContext conn, int sid, List<BillDetailEntity> billLists, List<IniDataEntity> IniData,
                                               List<PTypePriceEntity> ptypeinfos, List<InOutStockEntity> inoutstockInfos, int costingMethod,
                                                List<OriginalIniDataEntity> originalIniData, CostingInput costinginput)
        {

            // Prices one slice's bill rows in list order and returns the same list. Costing
            // options are read again on each call. Each row is matched to a running balance per
            // stock key in IniData, then priced from the bill, a linked row, a product share or
            // the moving average. Rows under AVE are written back and move the balance forward.
            // Rows with NeedCompute other than 1 keep their stored cost but still move the balance
            // for a few bill types.
            string prctype = string.Empty;
            int notAllowNegativeCompute = 0;
            int selectexceptioncostingstrategy = 0;
            int nearByCostPriceAfter = 1;
            string costingOption = string.Empty;
            string exceptioncostingstrategy = string.Empty;
            string costPriceSaleBack = "0";
            string costPriceBuyBack = "0";
            string costType = "0";
            string zerostockqtyclearcosttotal = string.Empty;
            GetCostingConfig(conn, ref notAllowNegativeCompute, ref selectexceptioncostingstrategy, ref nearByCostPriceAfter,
                                                    ref costingOption,ref exceptioncostingstrategy,
                                                    ref costPriceSaleBack, ref costPriceBuyBack, ref costType, ref zerostockqtyclearcosttotal);


            // dealIniData holds clones, but the lookups below read and update IniData itself. The
            // caller's opening list is therefore mutated, and new keys are appended to it.
            List<IniDataEntity> dealIniData = new List<IniDataEntity>();
            foreach (IniDataEntity item in IniData)
            {
                dealIniData.Add(item.Clone <IniDataEntity >());
            }

            ComputeCostPrice computeCostPrice = new ComputeCostPrice(_config,_userIdentifier, _dbfactory);


            // preBillNumberid holds the previous row's BillNumberID, which the type 16 reset
            // compares against to spot a new bill. It is updated in both the recompute branch and
            // the keep branch, so a row that is not recomputed still counts as the previous bill.
            long preBillNumberid = 0;
            long preBillType = 0;

            decimal preQty = 0m;


            DateTime nowbilltime;
            int pid;
            int kid;
            long nowBillNumberID;
            int nowBillType;
            long nowBillID;
            int AllotStock;
            decimal costTotal;
            decimal costPrice;

            long oldBillNumberID;
            long oldBillID;
            int oldBillType;
            int isCostSet;
            long moveBillNumberID;
            long moveBillID;
            int moveBillType;
            int allowNegativeStock;
            int needCompute;
            int adjustType;
            decimal qty;
            DateTime postTime;
            bool inOrOut;
            bool isAllot;
            int isWorkShop;
            int isSubcontract;
            int WID;
            int DealBID;
            int packetDiff;
            int isProduct;
            long relativeProductRowID;
            decimal totalfee;
            string prcPriceSource = "";
            decimal IniQty = 0;
            decimal IniCostTotal = 0;
            decimal IniCostPrice = 0;


            //零售单的情况下允许一次回写的时候分批次回写  计算最后一批的时候，原始调账金额的记录要记下来
            decimal retotalIn = 0m;
            // These values carry over between rows for type 16 bills with packetDiff 1. retotalOut
            // and retotalIn are the bill's two totals, diffTotal is the difference to spread,
            // sharedTotal is what earlier rows have taken, and maxOutID is the row that takes the
            // remainder.
            decimal retotalOut = 0m;
            decimal diffTotal = 0m;
            decimal sharedTotal = 0m;
            long maxOutID = 0;

            // Main pricing loop. Rows are priced strictly in list order, and each priced row
            // updates the running balance (iniItem) that later rows of the same item and warehouse
            // read. Reordering billLists changes every moving-average price after the first
            // affected row.
            for (int i = 0; i < billLists.Count(); i++)
            {
                BillDetailEntity detail = billLists[i];

                nowbilltime = detail.BillTime;

                pid = detail.PID;
                kid = detail.KID;
                nowBillNumberID = detail.BillNumberID;
                nowBillType = detail.BillType;
                nowBillID = detail.ID;
                AllotStock = detail.AllotStock;
                oldBillNumberID = detail.OldBillNumberID;
                oldBillID = detail.OldBillID;
                oldBillType = detail.OldBillType;
                isCostSet = detail.IsCostSet;
                moveBillNumberID = detail.MoveBillNumberID;
                moveBillID = detail.MoveBillID;
                moveBillType = detail.MoveBillType;
                allowNegativeStock = detail.AllowNegativeStock;
                needCompute = detail.NeedCompute;
                adjustType = detail.AdjustType;
                // qty is a signed stock change. The new balance is IniQty + qty, so a negative qty
                // lowers it. Type 57 rows may rewrite qty further down.
                qty = detail.Qty;//库存改变量
                costTotal = detail.CostTotal;
                totalfee = detail.TotalFee;
                // costPrice starts at 0 for each row. Branches that set only costTotal, or no
                // value at all, therefore leave a price of 0 rather than the previous row's price.
                costPrice = default(decimal);
                postTime = detail.PostTime;
                inOrOut = detail.InOrOut;
                isAllot = detail.IsAllot;
                isWorkShop = detail.IsWorkShop;
                isSubcontract = detail.IsSubcontract;
                WID = detail.WID;
                DealBID = detail.DealBID;
                packetDiff = detail.PacketDiff;
                isProduct = detail.IsProduct;
                relativeProductRowID = detail.RelativeProductRowID;
                prcPriceSource = "";
                IniQty = 0;
                IniCostTotal = 0;
                IniCostPrice = 0;
                decimal thisShareTotal = 0m;

                // For type 17 lines priced from the bill, the partner row must have the same
                // ReceiveCount, so only the matching receipt of that line is paired.
                int receiveCount = detail.ReceiveCount;

                // Opening balance key: by warehouse (KID) for normal stock, by WID for workshop
                // stock, and by DealBID for subcontract stock. AllotStock and both flags must also
                // match. Leaving any of these out would mix balances.
                IniDataEntity iniItem=new IniDataEntity();



                if (isWorkShop == 0 && isSubcontract == 0)
                {
                    // FirstOrDefault returns the first balance with a matching key. If IniData
                    // holds two rows with the same key, only the first is read and updated.
                    iniItem = (from item in IniData
                               where item.PID == detail.PID && item.KID == detail.KID && item.AllotStock == AllotStock && item.IsWorkShop == isWorkShop && item.IsSubcontract == isSubcontract
                               select item).FirstOrDefault();
                }
                else if (isWorkShop == 1)
                {
                    iniItem = (from item in IniData
                               where item.PID == detail.PID && item.WID == detail.WID && item.AllotStock == AllotStock && item.IsWorkShop == isWorkShop && item.IsSubcontract == isSubcontract
                               select item).FirstOrDefault();


                }
                else
                {
                    iniItem = (from item in IniData
                               where item.PID == detail.PID && item.DealBID == detail.DealBID && item.AllotStock == AllotStock && item.IsWorkShop == isWorkShop && item.IsSubcontract == isSubcontract
                               select item).FirstOrDefault();
                }
                // Price information is found by PID and the run's SID. If the price list holds no
                // entry for the PID, ptypeItem is null and is passed on that way.
                PTypePriceEntity ptypeItem = (from item in ptypeinfos
                                              where item.PID == detail.PID && item.SID == sid
                                              select item).FirstOrDefault();


                // kcQtyNew and totalNew hold the balance after this row. isAdjustIn marks the
                // inbound half of a type 57, adjust type 1 row, which bypasses the price-source
                // choice.
                decimal kcQtyNew = 0m;
                decimal totalNew = 0m;
                bool isAdjustIn = false;


                // With no opening row, IniQty, IniCostTotal and IniCostPrice stay 0, which was
                // reset at the top of each row.
                if (iniItem != null)
                {
                    IniQty = iniItem.IniQty;
                    IniCostTotal = iniItem.CostTotal;
                    IniCostPrice = iniItem.CostPrice;
                }


                //如果需要重算
                if (needCompute == 1)
                {
                    // Type 16 with packetDiff 1 carries shared totals across the rows of one bill.
                    // They are cleared when an outbound row starts a new bill, so the difference
                    // from one bill does not leak into the next.
                    if (nowBillType == 16 && packetDiff == 1)
                    {
                        if (nowBillNumberID != preBillNumberid)
                        {
                            if (qty < 0 && (retotalIn != 0 || retotalOut != 0 || sharedTotal != 0 || diffTotal != 0))
                            {
                                retotalIn = 0;
                                retotalOut = 0;
                                sharedTotal = 0;
                                diffTotal = 0;
                            }
                        }
                    }


                    // On the first inbound row of such a bill, gather the whole bill. retotalOut
                    // is the sum of Total over its outbound rows, and retotalIn is the negated sum
                    // of CostTotal over its inbound rows. maxOutID is the highest ID among the
                    // outbound rows and later receives the rounding remainder.
                    if (nowBillType == 16 && packetDiff == 1 && retotalOut == 0 && qty > 0)
                    {
                        List<BillDetailEntity> resultList = new List<BillDetailEntity>();
                        // The gathering scans the whole slice list, not just rows already passed,
                        // so later rows of the same bill are counted too.
                        resultList = (from item in billLists
                                      where item.BillNumberID == nowBillNumberID
                                      && item.BillType == nowBillType
                                      && item.InOrOut == false
                                      select item
                               ).ToList();

                        // maxOutID and retotalOut are cleared before the bill is gathered, so this
                        // bill's figures never include an earlier bill's.
                        maxOutID = 0;
                        retotalOut = 0;
                        // The query result is never null, but Max throws on an empty list. This
                        // branch relies on the bill having at least one outbound row.
                        if (resultList != null)
                        {
                            maxOutID = resultList.Max(item => item.ID);
                            retotalOut = resultList.Sum(item => item.Total);
                        }


                        List<BillDetailEntity> resultInList = new List<BillDetailEntity>();
                        resultInList = (from item in billLists
                                        where item.BillNumberID == nowBillNumberID
                                        && item.BillType == nowBillType
                                        && item.InOrOut == true
                                        select item
                                ).ToList();
                        // InOrOut true rows contribute their CostTotal as it stands now. Rows of
                        // this bill repriced earlier in the list count with their new cost, and
                        // later ones with their loaded cost.
                        retotalIn = 0;
                        if (resultInList != null)
                        {
                            retotalIn = -resultInList.Sum(item => item.CostTotal);
                        }
                    }
                    else
                    {
                        // Any other bill type clears the in/out totals. diffTotal and sharedTotal
                        // are left as they are.
                        if (nowBillType != 16)
                        {
                            retotalIn = 0;
                            retotalOut = 0;
                        }
                    }


                    // Allot-stock rows. Types 17, 21 and 23 take cost from the paired row or bill
                    // rather than from the moving average.
                    if (AllotStock == 1)
                    {
                        // Allot-stock rows of any other type, and type 17 or 23 rows with qty 0,
                        // keep price 0 and their loaded CostTotal. Type 17 inbound rows take the
                        // cost of the same line's non-allot InOrOut true row from the list, or
                        // their own stored price when there is none.
                        if ((new List<int>() { 17 }).Contains(nowBillType) && qty > 0)
                        {
                            BillDetailEntity outInfo = (from item in billLists
                                                        where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                       && item.InOrOut == true && item.ID == nowBillID && item.AllotStock == 0
                                                        select item).FirstOrDefault();
                            if (outInfo != null)
                            {
                                costPrice = outInfo.CostPrice;

                                // When the quantities exactly cancel, copy the negated total so
                                // the pair nets to zero. A partial quantity is priced by qty ×
                                // price and rounded to TotalDigit.
                                if (qty == -1 * outInfo.Qty)
                                {
                                    costTotal = -1 * outInfo.CostTotal;
                                }
                                else
                                {
                                    costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                }
                            }
                            else
                            {
                                costPrice = detail.CostPrice;
                                costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                            }

                        }

                        // Type 17 rows with negative qty look for the same line's InOrOut false
                        // row that allows negative stock. Failing that, the earliest non-allot
                        // inbound database record gives the price. In both database outcomes the
                        // total is qty × price, with no exact-quantity shortcut.
                        if ((new List<int>() { 17 }).Contains(nowBillType) && qty < 0)
                        {
                            BillDetailEntity relativeBillInfo = (from item in billLists
                                                                 where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                                 && item.InOrOut == false && item.ID == nowBillID && item.AllowNegativeStock == 1
                                                                 select item).FirstOrDefault();

                            if (relativeBillInfo != null)
                            {
                                costPrice = relativeBillInfo.CostPrice;
                                if (qty == -1 * relativeBillInfo.Qty)
                                {
                                    costTotal = -1 * relativeBillInfo.CostTotal;
                                }
                                else
                                {
                                    costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                }
                            }
                            else
                            {


                                SqlDbParameters parameters = new SqlDbParameters();
                                parameters.Add("@intBillNumberID", nowBillNumberID);
                                parameters.Add("@intBillType", nowBillType);
                                parameters.Add("@intID", nowBillID);
                                parameters.Add("@isAllot", isAllot);
                                parameters.Add("@costingOption", costingOption);

                                //第二种 中直接出库判断是不是负库存允许的，如果是可以参考零负库存允许时候取同批次出库成本

                                IHashObject hashObject = conn.SelectFirstRow(@"SELECT  TOP 1   costprice FROM V_InOutStockTable
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID AND AllotStock=0 AND InOrOut=1
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)
                                    ", parameters);

                                if (hashObject != null)
                                {
                                    costPrice = hashObject.GetValue<decimal>("costprice");
                                    costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                }
                                else
                                {
                                    costPrice = detail.CostPrice;
                                    costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                }
                            }
                        }
                        //调拨出库，取前面单据的成本
                        else if ((new List<int>() { 21 }).Contains(nowBillType))
                        {
                            costPrice = detail.MoveBjPrice;
                            // Type 21 uses the move price. The bill Total is reused, with its
                            // sign, only when the quantity matches the whole line.
                            if (qty > 0 && qty == detail.Qty)
                            {
                                costTotal = detail.Total;
                            }
                            else if (qty < 0 && -qty == detail.Qty)
                            {
                                costTotal = -1 * detail.Total;
                            }
                            else
                            {
                                costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                            }
                        }

                        //退仓到调拨库，如果关联调拨单号单据，此种情况取调拨出库的成本或者进调拨仓库的成本
                        else if ((new List<int>() { 23 }).Contains(nowBillType) && qty < 0)
                        {
                            // A type 23 row leaving allot stock looks in the list for its move
                            // bill's line with positive qty. The rest is handed to
                            // DealAllotBackOut, with the row's own stored cost as the last resort.
                            BillDetailEntity relativeMovebillInfo = (from item in billLists
                                                                     where item.BillNumberID == moveBillNumberID && item.BillType == moveBillType && item.ID == moveBillID && item.Qty > 0
                                                                     select item).FirstOrDefault();

                            //在正负库存都允许的时候 退仓单出库成本不对
                            decimal oldCostPrice = detail.CostPrice;
                            decimal oldCostTotal = detail.CostTotal;
                            DealAllotBackOut(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeMovebillInfo, ref costPrice, ref costTotal);

                        }
                        else if ((new List<int>() { 23 }).Contains(nowBillType) && qty > 0)
                        {
                            // Inbound type 23 rows look for the move bill's line with negative
                            // qty. DealAllotBackIntoAllotStock then chooses between CostPrice and
                            // the move price by the move bill's type.
                            BillDetailEntity relativeBillInfo = (from item in billLists
                                                                 where item.BillNumberID == moveBillNumberID && item.BillType == moveBillType && item.ID == moveBillID && item.Qty < 0
                                                                 select item).FirstOrDefault();

                            //正负库存都允许的时候 退仓单进库成本不对
                            decimal oldCostPrice = detail.CostPrice;
                            decimal oldCostTotal = detail.CostTotal;

                            DealAllotBackIntoAllotStock(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeBillInfo, ref costPrice, ref costTotal);
                        }
                    }
                    else
                    {
                        // Type 57 with adjust type 1 empties the balance. The inbound half takes
                        // the negated opening quantity and cost, or zero with no opening. The
                        // outbound half mirrors its pair's quantity. pairInfo is assumed to exist.
                        if (nowBillType == 57 && adjustType == 1)
                        {
                            if (inOrOut)
                            {
                                isAdjustIn = true;
                                if (iniItem == null)
                                {
                                    qty = 0;
                                    costPrice = 0;
                                    costTotal = 0;
                                }
                                else
                                {
                                    qty = -1 * iniItem.IniQty;
                                    costPrice = iniItem.CostPrice;
                                    costTotal = -1 * iniItem.CostTotal;
                                }
                                detail.Qty = qty;
                                detail.CostPrice = costPrice;
                                detail.CostTotal = costTotal;
                            }
                            else
                            {
                                BillDetailEntity pairInfo = (from item in billLists
                                                             where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                             && item.ID == nowBillID && item.InOrOut == !inOrOut
                                                             select item).FirstOrDefault();
                                qty = -1 * pairInfo.Qty;
                                detail.Qty = qty;
                            }
                        }

                        // Choose where the price comes from, in priority order: the linked
                        // original bill for returns, a type 23 return pairing, a linked order row,
                        // a subcontract receive, a product share, and otherwise -1, meaning
                        // "compute from the moving average".
                        if (!isAdjustIn && !isUseBillCostPrice(nowBillType, inOrOut, oldBillNumberID, isCostSet, qty, costPriceBuyBack))
                        {
                            if (isUseBuyBillCostPrice(nowBillType, inOrOut, oldBillNumberID, costPriceBuyBack) ||
                                isUseSaleBillCostPrice(nowBillType, inOrOut, oldBillNumberID, costPriceSaleBack))
                            {
                                // This writes the linked cost into billLists[i], and the values
                                // are copied back from it. A price of -1 here means neither the
                                // list nor the database had the original row.
                                backBillGetRelativeCostPrice(conn, billLists, oldBillType, oldBillNumberID, oldBillID, qty, i, costinginput);
                                detail.CostPrice = billLists[i].CostPrice;
                                detail.CostTotal = billLists[i].CostTotal;
                                costPrice = billLists[i].CostPrice;
                                costTotal = billLists[i].CostTotal;

                                // The label depends on which predicate matched. Types 6 and 161
                                // get the purchase-link text, while 45, 160 and 215 get the sales
                                // text.
                                if (nowBillType == 6 || nowBillType == 161)
                                {
                                    prcPriceSource = "关联采购入库单成本";
                                    detail.CostPriceSource = "关联采购入库单成本";
                                }
                                else
                                {

                                    prcPriceSource = "关联销售/零售出库单成本";
                                    detail.CostPriceSource = "关联销售/零售出库单成本";
                                }

                            }
                            else if ((new List<int>() { 23 }).Contains(nowBillType) && qty < 0)
                            {
                                BillDetailEntity relativeMovebillInfo = (from item in billLists
                                                                         where item.BillNumberID == moveBillNumberID
                                                                         && item.BillType == moveBillType
                                                                         && item.ID == moveBillID
                                                                         && item.Qty > 0
                                                                         select item).FirstOrDefault();                                                                        
                                decimal oldCostPrice = detail.CostPrice;
                                decimal oldCostTotal = detail.CostTotal;

                                DealAllotBackOut(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeMovebillInfo, ref costPrice, ref costTotal);

                            }

                            else if ((new List<int>() { 23 }).Contains(nowBillType) && qty > 0)
                            {
                                // For inbound type 23 rows outside allot stock, the partner is the
                                // move bill's negative line when that bill is type 21. Otherwise
                                // it is the negative line of this same bill and line ID.
                                BillDetailEntity relativeBillInfo = new BillDetailEntity();
                                if (moveBillType == 21)
                                {
                                    relativeBillInfo = (from item in billLists
                                                        where item.BillNumberID == moveBillNumberID
                                                        && item.BillType == moveBillType
                                                        && item.ID == moveBillID
                                                        && item.Qty < 0
                                                        select item).FirstOrDefault();
                                }
                                else
                                {
                                    relativeBillInfo = (from item in billLists
                                                        where item.BillNumberID == nowBillNumberID
                                                        && item.BillType == nowBillType
                                                        && item.ID == nowBillID
                                                        && item.Qty < 0
                                                            && AllotStock == 0
                                                        select item).FirstOrDefault();
                                }
                                decimal oldCostPrice = detail.CostPrice;
                                decimal oldCostTotal = detail.CostTotal;

                                DealAllotBackIntoStock(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeBillInfo, ref costPrice, ref costTotal);
                            }
                            //关联订单情况
                            else if (isUseRelativeCostPrice(nowBillType, inOrOut))
                            {

                                BillDetailEntity relativeBillInfo = new BillDetailEntity();
                                // isUseRelativeCostPrice lets only InOrOut false rows of types
                                // 703, 704, 802, 803 and 805 reach here. Type 805 takes the
                                // original subcontract line's cost, and the others take the
                                // opposite half of their own line.
                                if (new List<int>() { 805 }.Contains(nowBillType))
                                {

                                    relativeBillInfo = GetSubcontractReceiveCostPrice(conn, billLists, oldBillType, oldBillNumberID, oldBillID, nowBillType, nowBillNumberID, nowBillID, qty, i, costinginput);
                                }
                                else
                                {
                                    relativeBillInfo = GetRelativeCostPrice(conn, billLists, nowBillType, nowBillNumberID, nowBillID, qty, i);
                                }
                                detail.CostPrice = relativeBillInfo.CostPrice;
                                detail.CostTotal = relativeBillInfo.CostTotal;
                                costPrice = relativeBillInfo.CostPrice;
                                costTotal = relativeBillInfo.CostTotal;
                                detail.CostPriceSource = "";

                            
                            }
                            //关联转货单/委外单情况
                            else if (nowBillType == 805)
                            {

                                //需要重新计算
                                GetSubcontractReceiveBillInfo(conn, billLists, oldBillNumberID, oldBillType,
                                                                    oldBillID, isProduct, qty,ref costPrice, ref costTotal, costinginput);
                                // Inbound type 805 rows copy their cost from the original line,
                                // found by the old bill keys and this row's IsProduct. When
                                // nothing is found, costPrice keeps its reset value 0. The
                                // fallback computation below then does not run, and the row keeps
                                // its loaded total.
                                detail.CostPriceSource = "关联原单成本";
                                prcPriceSource = "关联原单成本";

                            }
                            else if (isProduct == 1 && (nowBillType == 705 || nowBillType == 804))
                            {
                                //原料成本汇总
                                decimal totalMeterialFee = -1 * GetMaterialCost(billLists, nowBillNumberID, nowBillType, relativeProductRowID);

                                //之前的共摊总金额
                                decimal beforeMeterialFee = GetBeforeMaterialCost(billLists, nowBillNumberID, nowBillType, relativeProductRowID, nowBillID);
                                //成品数量
                                decimal confirmProductQty = GetProductConfirmQty(billLists, nowBillNumberID, nowBillType, relativeProductRowID);

                                //需要共摊的最大业务单号
                                long maxBillID = GetProductMaxBillID(billLists, nowBillNumberID, nowBillType, relativeProductRowID);

                                //本成品摊比
                                decimal thisFeeRate = detail.ShareRate / 100;

                                // The product with the highest sharing ID gets the total less what
                                // earlier products took, so rounding never loses or adds cost.
                                // Example: 100.00 shared 1/3 each gives 33.33, 33.33, then 33.34.
                                if (nowBillID == maxBillID)
                                {
                                    // totalMeterialFee is the negated sum of the material rows'
                                    // CostTotal as the list holds them at this moment. Materials
                                    // placed after the product in the list therefore contribute
                                    // their loaded cost, not this pass's result.
                                    costTotal = totalMeterialFee - beforeMeterialFee;
                                }
                                else
                                {

                                    // Example: materials costing 300.00 and a ShareRate of 40 give
                                    // 120.00 before the fee is added.
                                    costTotal = (totalMeterialFee * thisFeeRate).ToFix(costinginput.TotalDigit);
                                }

                                // The fee added on top is OtherFee for 705 and TotalFee for 804.
                                // GetBeforeMaterialCost subtracts the same fee from earlier
                                // products, so the remainder taken by the last product holds
                                // material cost only.
                                if (nowBillType == 705)
                                {
                                    costTotal = costTotal + detail.OtherFee;
                                }
                                else
                                {
                                    costTotal = costTotal + detail.TotalFee;
                                }
                                // Zero quantity gets price 0 instead of dividing by zero.
                                if (qty != 0)
                                {
                                    costPrice = (costTotal / qty).ToFix(costinginput.PriceDigit);
                                }
                                else
                                {
                                    costPrice = 0;
                                }
                                detail.CostPriceSource = "";
                            }

                            else
                            {


                                costPrice = -1;
                            }

                            // Type 16 rows not under AVE skip the fallback below and keep the
                            // price chosen above.
                            if (!(nowBillType == 16 && detail.CostingMethod != (int)CostType.AVE))
                            {
                                if (costPrice == -1)
                                {
                                    if (iniItem != null)
                                    {
                                        // A type 57 inbound row with adjust type 2 takes the
                                        // balance's current price even when that price is 0 or
                                        // negative.
                                        if (nowBillType == 57 && inOrOut && adjustType == 2)
                                        {
                                            costPrice = iniItem.CostPrice;
                                            costTotal = (iniItem.CostPrice * qty).ToFix(costinginput.TotalDigit);

                                            detail.CostPriceSource = "";
                                        }
                                        //期初成本单价不为0的情况下使用期初数据成本回写
                                        else if (iniItem.CostPrice > 0 || (iniItem.CostPrice == 0 && iniItem.IniQty > 0))
                                        {
                                            // A balance price is reused when it is positive, or
                                            // when it is 0 with positive stock. Otherwise the row
                                            // goes to the computation below. For material rows of
                                            // types 803, 804, 705 and 704, a negative balance cost
                                            // or stock of 0 or less also sends the row there, with
                                            // costTotal 0 until it is recomputed. Example: a
                                            // balance of 0 units at price 0 fails the first test,
                                            // so the row is computed.
                                            if ((nowBillType == 803 || nowBillType == 804 ||
                                                nowBillType == 705 || nowBillType == 704) && isProduct == 0)
                                            {

                                                ///处理小厂进货小厂报工的情况
                                                if (iniItem.CostTotal < 0 || iniItem.IniQty <= 0)
                                                {
                                                    costPrice = -1;
                                                    costTotal = 0;
                                                }
                                                else
                                                {
                                                    costPrice = iniItem.CostPrice;
                                                    costTotal = (iniItem.CostPrice * qty).ToFix(costinginput.TotalDigit);

                                                    detail.CostPriceSource = "";
                                                }
                                            }
                                            else
                                            {
                                                // A negative opening cost is reused unless exception
                                                // strategy 1 is on.
                                                if (iniItem.CostTotal < 0 && selectexceptioncostingstrategy == 1)
                                                {
                                                    costPrice = -1;
                                                    costTotal = 0;
                                                }
                                                else
                                                {
                                                    costPrice = iniItem.CostPrice;
                                                    costTotal = (iniItem.CostPrice * qty).ToFix(costinginput.TotalDigit);

                                                    detail.CostPriceSource = "";

                                                }
                                            }

                                        }
                                        else if (nowBillType != 57)
                                        {
                                            costPrice = -1;
                                        }
                                    }
                                    else
                                    {
                                        // With no balance at all, a type 57 inbound row is priced
                                        // at 0 with a total of 0. Every other row is left at −1
                                        // for the computation.
                                        if (nowBillType == 57 && inOrOut)
                                        {
                                            costPrice = 0;
                                            costTotal = 0;
                                            detail.CostPriceSource = "";
                                        }
                                        else
                                        {
                                            costPrice = -1;
                                        }
                                    }
                                }
                                else
                                {
                                    if (nowBillType == 57)
                                    {
                                        costPrice = 0;
                                    }

                                }

                                // Price still unknown: compute it via the subcontract, workshop or
                                // general rule, then set costTotal = price × qty rounded to
                                // TotalDigit.
                                if (costPrice == -1)
                                {

                                    ComputeCostPrice computeCostPrices = new ComputeCostPrice(_config,_userIdentifier, _dbfactory);



                                    // The subcontract rule is checked before the workshop rule.
                                    // Their type sets do not overlap: 805 and 803 inbound, 804 and
                                    // 809 on one side, and 704 inbound, 705 and 711 on the other.
                                    // Both return the price and fill prcPriceSource through ref.
                                    if (isUseSubcontractCostPrice(nowBillType, inOrOut))
                                    {
                                        costPrice = computeCostPrices.GetSubcontractCostPrice(conn, nowBillNumberID, nowBillID, nowBillType, nowbilltime, postTime, sid, pid, DealBID, inOrOut, iniItem, ptypeItem, inoutstockInfos, nearByCostPriceAfter, exceptioncostingstrategy, ref prcPriceSource, costingOption, originalIniData);

                                        // The computed source label is stored on detail and also
                                        // kept in prcPriceSource, which is what the write-back
                                        // below stores on the row.
                                        detail.CostPriceSource = prcPriceSource;
                                    }
                                    else if (isUseWorkShopCostPrice(nowBillType, inOrOut))
                                    {
                                        costPrice = computeCostPrices.GetWorkShopCostPrice(conn, nowBillNumberID, nowBillID, nowBillType, nowbilltime, postTime, sid, pid, WID, inOrOut, iniItem, ptypeItem, inoutstockInfos, nearByCostPriceAfter, exceptioncostingstrategy, ref prcPriceSource, costingOption, originalIniData);
                                        detail.CostPriceSource = prcPriceSource;
                                    }

                                    else
                                    {


                                        // All other rows go through DealCostPrice, which writes
                                        // the price into detail, and it is read back from there.
                                        // prcPriceSource is not passed to it, so it keeps whatever
                                        // text this row had already set.
                                        computeCostPrices.DealCostPrice(conn, sid, detail, iniItem, ptypeItem, inoutstockInfos, nearByCostPriceAfter, costingOption, exceptioncostingstrategy, originalIniData);
                                        costPrice = detail.CostPrice;
                                    }


                                    costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                                }
                            }
                        }
                        else
                        {
                            // Rows that take cost straight from the bill are handled by the
                            // branches below, chosen by bill type.
                            if ((new List<int>() { 17 }).Contains(nowBillType) && qty > 0)
                            {
                                // This branch serves rows that isUseBillCostPrice accepts, plus
                                // the inbound type 57 adjust row. A type 17 row with positive qty
                                // pairs with the same line's InOrOut true row of equal
                                // ReceiveCount. Failing that, it uses the earliest non-allot
                                // inbound database record, and then its own stored price.
                                var outInfo = (from item in billLists
                                               where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                              && item.InOrOut == true && item.ID == nowBillID && item.ReceiveCount == receiveCount
                                               select item).FirstOrDefault();
                                if (outInfo != null)
                                {
                                    costPrice = outInfo.CostPrice;

                                    if (qty == -1 * outInfo.Qty)
                                    {
                                        costTotal = -1 * outInfo.CostTotal;
                                    }
                                    else
                                    {
                                        costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                    }
                                }
                                else
                                {

                                    SqlDbParameters parameters = new SqlDbParameters();
                                    parameters.Add("@intBillNumberID", nowBillNumberID);
                                    parameters.Add("@intBillType", nowBillType);
                                    parameters.Add("@intID", nowBillID);
                                    parameters.Add("@costingOption", costingOption);

                                    IHashObject   hashObject = conn.SelectFirstRow(@"SELECT  TOP 1   qty,costprice,costtotal FROM V_InOutStockTable
                                    WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID AND AllotStock=0 AND InOrOut=1
                                    ORDER BY (CASE WHEN @costingOption=1 THEN BillTime ELSE PostTime END)
                                    ", parameters);

                                    if (hashObject != null)
                                    {
                                        costPrice = hashObject.GetValue<decimal>("costprice");

                                        if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                                        {
                                            costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                                        }
                                        else
                                        {

                                            costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                        }
                                    }
                                    else
                                    {
                                        costPrice = detail.CostPrice;
                                        costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                    }
                                }

                            }


                            //退仓到调拨库，如果关联调拨单号单据，此种情况取调拨出库的成本或者进调拨仓库的成本
                            else if ((new List<int>() { 23 }).Contains(nowBillType) && qty < 0)
                            {
                                BillDetailEntity relativeBillInfo = (from item in billLists
                                                                     where item.BillNumberID == moveBillNumberID && item.BillType == moveBillType && item.ID == moveBillID
                                                                     select item).FirstOrDefault();

                                //在正负库存都允许的时候 退仓单出库成本不对
                                decimal oldCostPrice = detail.CostPrice;
                                decimal oldCostTotal = detail.CostTotal;

                                DealAllotBackOut(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeBillInfo, ref costPrice, ref costTotal);

                            }
                            else if ((new List<int>() { 23 }).Contains(nowBillType) && qty > 0)
                            {
                                BillDetailEntity relativeBillInfo = new BillDetailEntity();
                                if (moveBillType == 21)
                                {
                                    relativeBillInfo = (from item in billLists
                                                        where item.BillNumberID == moveBillNumberID && item.BillType == moveBillType && item.ID == moveBillID && item.Qty < 0
                                                        select item).FirstOrDefault();
                                }
                                else
                                {
                                    relativeBillInfo = (from item in billLists
                                                        where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType && item.ID == nowBillID && item.Qty < 0 && AllotStock == 0
                                                        select item).FirstOrDefault();
                                }


                                //正负库存都允许的时候 退仓单进库成本不对
                                decimal oldCostPrice = detail.CostPrice;
                                decimal oldCostTotal = detail.CostTotal;

                                DealAllotBackIntoStock(conn, costinginput, costingOption, moveBillNumberID, moveBillType, moveBillID, qty, oldCostPrice, oldCostTotal, relativeBillInfo, ref costPrice, ref costTotal);

                            }
                            else if (nowBillType == 16)
                            {
                                // Type 16 reaches this branch only for InOrOut false rows, since
                                // isUseBillCostPrice accepts type 16 only then. Of those, rows
                                // with qty 0 or below keep price 0 and their loaded total.
                                if (qty > 0)
                                {

                                    if (packetDiff == 1)
                                    {
                                        // diffTotal is fixed once per bill, from the first inbound
                                        // row that sees it as zero. A bill whose outbound total
                                        // equals its inbound cost (diff 0) prices each inbound row
                                        // at its own Total plus fees.
                                        if (diffTotal == 0)
                                            diffTotal = retotalOut - retotalIn;

                                        if (diffTotal == 0)
                                        {
                                            if (detail.TotalFee == 0 && detail.ShareFee == 0)
                                            {
                                                costPrice = detail.Price;
                                                costTotal = detail.Total;
                                                detail.CostPriceSource = "";
                                            }
                                            else
                                            {
                                                costPrice = ((detail.Total + detail.TotalFee + detail.ShareFee) / detail.Qty).ToFix(costinginput.PriceDigit);
                                                costTotal = detail.Total + detail.TotalFee + detail.ShareFee;
                                                detail.CostPriceSource = "";
                                            }
                                        }
                                        else
                                        {

                                            // The row whose ID is maxOutID takes the difference
                                            // less what rows before it in the list have taken.
                                            // Example: diffTotal 10.00 over three rows of Total
                                            // 100.00, with TotalDigit 2, gives 3.33 and 3.33, and
                                            // the last row takes 10.00 − 6.66 = 3.34.
                                            if (nowBillID == maxOutID)
                                            {

                                                // A negative difference is added to the row's Total,
                                                // and a positive difference is subtracted from it.
                                                // Fees are then added in both cases.
                                                if (diffTotal < 0)
                                                {
                                                    thisShareTotal = -diffTotal - sharedTotal;
                                                    costTotal = detail.Total + thisShareTotal;
                                                }
                                                else
                                                {
                                                    thisShareTotal = diffTotal - sharedTotal;
                                                    costTotal = detail.Total - thisShareTotal;
                                                }
                                                costTotal = costTotal + detail.TotalFee + detail.ShareFee;
                                                if (qty != 0)
                                                {
                                                    costPrice = (costTotal / qty).ToFix(costinginput.PriceDigit);
                                                }
                                                else
                                                {
                                                    costPrice = 0;
                                                }
                                            }
                                            else
                                            {


                                                if (diffTotal > 0)
                                                {
                                                    if (retotalOut != 0)
                                                    {
                                                        // Each inbound row takes a share of the difference
                                                        // in proportion to its Total, capped at that Total.
                                                        // Example: diff 30, retotalOut 300 and row Total 100
                                                        // give a share of 10.00. sharedTotal collects the
                                                        // shares so the last row can take the remainder.
                                                        thisShareTotal = (diffTotal * (detail.Total / retotalOut)).ToFix(costinginput.TotalDigit);

                                                        ///进货大于出货的时候
                                                        if (detail.Total < thisShareTotal)
                                                        {
                                                            thisShareTotal = detail.Total;
                                                        }
                                                        sharedTotal = sharedTotal + thisShareTotal;

                                                    }
                                                    else
                                                    {
                                                        thisShareTotal = 0;
                                                    }
                                                    // Example: diff 30.00, retotalOut 300.00, Total
                                                    // 100.00 and fees of 5.00 give 100.00 − 10.00 + 5.00
                                                    // = 95.00. With qty 10 the price is 9.50.
                                                    costTotal = detail.Total - thisShareTotal;
                                                    costTotal = costTotal + detail.TotalFee + detail.ShareFee;
                                                    if (qty != 0)
                                                    {


                                                        costPrice = (costTotal / qty).ToFix(costinginput.PriceDigit);
                                                    }
                                                    else
                                                    {
                                                        costPrice = 0;
                                                    }
                                                }

                                                else if (diffTotal < 0)
                                                {
                                                    if (retotalOut != 0)
                                                    {
                                                        // A negative difference is spread in proportion to
                                                        // Total in the same way, but the share is not capped
                                                        // at the row's Total, because it is added rather
                                                        // than subtracted.
                                                        thisShareTotal = (-1 * diffTotal * (detail.Total / retotalOut)).ToFix(costinginput.TotalDigit);
                                                        sharedTotal = sharedTotal + thisShareTotal;
                                                    }

                                                    else
                                                    {
                                                        thisShareTotal = 0;
                                                    }
                                                    costTotal = detail.Total + thisShareTotal;
                                                    costTotal = costTotal + detail.TotalFee + detail.ShareFee;
                                                    if (qty != 0)
                                                    {
                                                        costPrice = (costTotal / qty).ToFix(costinginput.PriceDigit);
                                                    }
                                                    else
                                                    {
                                                        costPrice = 0;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // packetDiff 0 rows are priced here only under AVE, at
                                        // Total plus fees divided by Qty. Rows under other methods
                                        // keep price 0 and their loaded total, and they are not
                                        // written back below.
                                        if (detail.CostingMethod == (int)CostType.AVE)
                                        {
                                            if (detail.TotalFee == 0 && detail.ShareFee == 0)
                                            {
                                                costPrice = detail.Price;
                                                costTotal = detail.Total;

                                            }
                                            else
                                            {
                                                costPrice = ((detail.Total + detail.TotalFee + detail.ShareFee) / detail.Qty).ToFix(costinginput.PriceDigit);
                                                costTotal = detail.Total + detail.TotalFee + detail.ShareFee;
                                            }
                                        }
                                    }
                                }

                            }

                            else if (isAdjustIn && nowBillType == 57)
                            {
                                // The inbound adjust half is set again from the opening values
                                // read at the top of the row. This matches what the isAdjustIn
                                // step above computed, or gives zero when there is no balance.
                                costPrice = IniCostPrice;
                                costTotal = -1 * IniCostTotal;
                                qty = -1 * IniQty;
                            }
                            else
                            {
                                // Types with no case here keep costPrice 0 and the loaded
                                // costTotal.
                                switch (nowBillType)
                                {
                                    case 34:
                                        costPrice = detail.CostPrice;
                                        costTotal = detail.CostTotal;
                                        break;
                                    case 6:
                                    case 161:
                                        // Types 6 and 161 are priced at the discounted line price.
                                        // A quantity of zero or less also records that source.
                                        costPrice = detail.DiscountPrice;
                                        costTotal = detail.DiscountTotal;
                                        if (qty <= 0)
                                        {
                                            prcPriceSource = "采购退货折后单价";
                                            detail.CostPriceSource = prcPriceSource;
                                            billLists[i].CostPriceSource = prcPriceSource;
                                        }

                                        break;
                                    case 45:
                                    case 160:
                                    case 215:
                                        costPrice = detail.InputCostPrice;
                                        // This uses detail.Qty, not qty. The two differ only where
                                        // qty was rewritten above.
                                        costTotal = (detail.InputCostPrice * detail.Qty).ToFix(costinginput.TotalDigit);
                                        if (qty > 0)
                                        {
                                            // For a positive quantity, the bill's CostSetType text
                                            // becomes the source label, both on the row and in the
                                            // source carried to the write-back.
                                            detail.CostPriceSource = detail.CostSetType;
                                            billLists[i].CostPriceSource = detail.CostSetType;
                                            prcPriceSource = detail.CostSetType;
                                        }
                                        break;
                                    case 14:
                                    case 21:
                                    case 201:
                                    case 712:
                                    case 810:
                                        // Types 14, 21, 201, 712 and 810 use the bill's own Price
                                        // and Total, with no rounding applied here.
                                        costPrice = detail.Price;
                                        costTotal = detail.Total;
                                        break;

                                    case 57:
                                        // Type 57 rows reach the switch only when InOrOut is
                                        // false, since isUseBillCostPrice accepts 57 only then.
                                        // They keep their stored price and get a fresh total at
                                        // TotalDigit.
                                        costPrice = detail.CostPrice;
                                        costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                                        break;
                                }

                            }
                        }
                    }


                    // Moving-average step: new balance = opening + this row. Example: opening 10
                    // units costing 50.00, inbound 5 at 6.00 (costTotal 30.00) gives 15 units
                    // costing 80.00, so the running price is 80.00 / 15 ≈ 5.3333 before rounding
                    // to PriceDigit.
                    kcQtyNew = IniQty + qty;
                    totalNew = IniCostTotal + costTotal;

                    ///库存数量为0时，成本也要为0 
                    if (kcQtyNew == 0 && totalNew != 0 && qty < 0 && 
                        (!(nowBillType == 6 || nowBillType == 161) || ((nowBillType == 6 || nowBillType == 161) 
                        && zerostockqtyclearcosttotal == "1"))
                        )
                    {
                        // Example: a balance of 2 units costing 10.01, followed by an outbound row
                        // of −2 priced at −10.00, would leave 0.01 on zero stock. Instead the row
                        // is charged −10.01, and its price becomes −10.01 / −2 = 5.005 before
                        // ToPrice. Types 6 and 161 join this rule only when
                        // zerostockqtyclearcosttotal is "1".
                        costTotal = -IniCostTotal;
                        totalNew = 0;
                        prcPriceSource = "库存余量为0时，库存金额为0";

                        if (costTotal == 0 || qty == 0)
                        {
                            costPrice = 0;
                        }
                        else
                        {
                            costPrice = (costTotal / (qty * 1.0m)).ToPrice();
                        }
                    }





                    // Results and the running balance are written back only for rows under the AVE
                    // method. The exception is type 16 with packetDiff 1, where outbound rows are
                    // always taken. Other rows keep their stored cost and do not move the balance.
                    if ((nowBillType == 16 && ((packetDiff == 1 && (!inOrOut || detail.CostingMethod == (int)CostType.AVE))
                                               || (packetDiff == 0 && detail.CostingMethod == (int)CostType.AVE)))
                        || (nowBillType != 16 && detail.CostingMethod == (int)CostType.AVE))
                    {

                        // costPrice is still the row price at this point. The lines below then
                        // reuse the same variable for the balance's running price.
                        billLists[i].CostPrice = costPrice;
                        billLists[i].CostTotal = costTotal;
                        billLists[i].CostPriceSource = prcPriceSource;


                        if (nowBillType == 57 && adjustType == 1)
                        {
                            // For the emptying adjustment the rewritten quantity is stored too, so
                            // WriteData sends the quantity that was actually used.
                            billLists[i].Qty = qty;
                        }

                        // The matching in/out stock record must agree on every key and on the
                        // final qty, and it is updated with the new cost. Because qty may have
                        // been rewritten above (type 57, adjust type 1), the match uses that
                        // rewritten value.
                        InOutStockEntity inoutstockEntity = inoutstockInfos.Where(item => item.BillNumberID == billLists[i].BillNumberID && item.BillType == billLists[i].BillType && item.ID == billLists[i].ID
                                                                                         && item.AllotStock == AllotStock && item.IsProduct == isProduct && item.IsWorkShop == isWorkShop
                                                                                         && item.IsSubcontract == isSubcontract && item.WID == WID && item.DealBID == DealBID && item.Qty == qty).FirstOrDefault ();
                        // When no stock record matches, the row's new cost is still kept in the
                        // list, and only the record update is skipped.
                        if (inoutstockEntity != null )
                        {
                            inoutstockEntity.CostPrice = billLists[i].CostPrice;
                            inoutstockEntity.CostTotal = billLists[i].CostTotal;
                        }
                        // With zero stock the running price is set to 0 rather than dividing, so
                        // the next inbound starts fresh from its own cost.
                        if (kcQtyNew != decimal.Zero)
                        {
                            costPrice = (totalNew / kcQtyNew).ToFix(costinginput.PriceDigit);
                        }
                        else
                            costPrice = 0;

                        // The balance object comes from IniData and is updated in place, so the
                        // next row with the same key reads these new values.
                        if (iniItem != null)
                        {
                            iniItem.IniQty = kcQtyNew;
                            iniItem.CostTotal = totalNew;
                            iniItem.CostPrice = costPrice;
                        }
                        else
                        {
                            // The first movement for a key with no opening row creates one and
                            // appends it to IniData. Later rows of the same key then find it
                            // through the lookups above.
                            iniItem = new IniDataEntity()
                            {
                                AllotStock = detail.AllotStock,
                                PID = detail.PID,
                                KID = detail.KID,
                                IsSubcontract = isSubcontract,
                                IsWorkShop = isWorkShop,
                                WID = detail.WID,
                                DealBID = detail.DealBID,
                                CostPrice = costPrice,
                                IniQty = kcQtyNew,
                                CostTotal = totalNew


                            };
                            IniData.Add(iniItem);
                        }
                    }

                    preBillNumberid = nowBillNumberID;
                    preBillType = nowBillType;
                    preQty = qty;

                }
                //不需要重新计算
                else
                {

                    // Rows that are not recomputed keep their stored price and total. Their effect
                    // on the balance is applied only for types 16, 706, 807, 705, 804 and 57, with
                    // no AVE check. Other types leave the balance untouched, so later rows are
                    // priced as if those movements had not happened.
                    preBillNumberid = nowBillNumberID;
                    preBillType = nowBillType;
                    preQty = qty;
                    costPrice = detail.CostPrice;
                    costTotal = detail.CostTotal;
                    qty = detail.Qty;

                    kcQtyNew = IniQty + qty;
                    totalNew = IniCostTotal + costTotal;


                    if (!(nowBillType != 16 && nowBillType != 706 &&
                        nowBillType != 807 && nowBillType != 705 &&
                        nowBillType != 804)
                        || nowBillType == 57)
                    {
                        if (kcQtyNew != 0)
                        {
                            costPrice = (totalNew / kcQtyNew).ToFix(costinginput.PriceDigit);
                        }
                        else
                            costPrice = 0;

                        if (iniItem != null)
                        {
                            iniItem.IniQty = kcQtyNew;
                            iniItem.CostTotal = totalNew;
                            iniItem.CostPrice = costPrice;
                        }
                        else
                        {
                            iniItem = new IniDataEntity()
                            {
                                AllotStock = detail.AllotStock,
                                PID = detail.PID,
                                KID = detail.KID,
                                IsSubcontract = detail.IsSubcontract,
                                IsWorkShop = detail.IsWorkShop,
                                WID = detail.WID,
                                DealBID = detail.DealBID,
                                CostPrice = costPrice,
                                IniQty = kcQtyNew,
                                CostTotal = totalNew


                            };
                            IniData.Add(iniItem);
                        }
                    }
                }
            }




            return   billLists;
        }



        /// <summary>
        /// 获取对账单是不是使用关联单据成本
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public bool isUseBuyBillCostPrice(int billType, bool inOrOut, long oldBillNumberID,string  costPriceBuyBack)
        {

            //采购对账单中退货单
            if (costPriceBuyBack == "1")
            {
                //采购对账单上的单价：直接取原采购单的成本单价
                if (oldBillNumberID > 0 && (new List<int>() { 6 }).Contains(billType))
                {
                    // Returns true only when costPriceBuyBack is "1" and the row links an original
                    // bill, meaning oldBillNumberID is above 0. That covers type 6 in either
                    // direction and type 161 when InOrOut is true. DealGoodsStocks asks this only
                    // after isUseBillCostPrice has returned false, so a type 6 row with qty 0
                    // never gets here.
                    return true;
                }
                else if (oldBillNumberID > 0 && inOrOut == true && (new List<int>() { 161 }).Contains(billType))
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

        /// <summary>
        /// 获取其他情况下是不是使用关联单据成本
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        public bool isUseSaleBillCostPrice(int billType, bool inOrOut, long oldBillNumberID, string costPriceSaleBack)
        {
            //销售对账单中退货单
            if (costPriceSaleBack == "1")
            {
                //销售对账单上的单价：直接取原销售单的成本单价
                if (oldBillNumberID > 0 && (new List<int>() { 45 }).Contains(billType))
                {
                    // Returns true only when costPriceSaleBack is "1" and oldBillNumberID is above
                    // 0. That covers type 45 in either direction, and types 160 and 215 when
                    // InOrOut is false. isUseBillCostPrice is asked first, so 45 or 215 rows with
                    // IsCostSet 1, and 160 rows with IsCostSet 1 and InOrOut false, keep their
                    // entered cost instead.
                    return true;
                }
                else if (oldBillNumberID > 0 && inOrOut == false && (new List<int>() { 160 }).Contains(billType))
                {
                    return true;
                }
                else if (oldBillNumberID > 0 && inOrOut == false && (new List<int>() { 215 }).Contains(billType))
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

        /// <summary>
        /// 是否直接取单据上的成本
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <param name="oldBillNumberID"></param>
        /// <param name="isCostSet"></param>
        /// <param name="qty"></param>
        /// <returns></returns>
        public bool isUseBillCostPrice(int billType,bool inOrOut,long oldBillNumberID,int isCostSet,decimal qty,string  costPriceBuyBack)
        {
            //采购对账单中退货单
            if ((new List<int>() { 6 }).Contains(billType) && qty == 0)
            {
                // Tests in order whether a row takes its cost from the bill. Type 6 with qty 0 and
                // type 161 inbound with qty 0 come first. Then 14, 34, 201, 712 and 810 qualify
                // unconditionally, followed by 45 and 215 with IsCostSet 1 and 160 with IsCostSet
                // 1 and InOrOut false. Types 6 and 161 also qualify when buy-back is "0", or when
                // it is "1" and no bill is linked (0 or −1). Type 161 also qualifies whenever
                // InOrOut is false. Types 57, 21, 17 and 16 qualify when InOrOut is false, and
                // type 23 never does.
                return true;
            }
            else if ((new List<int>() { 161 }).Contains(billType) && qty == 0 && inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 34, 201, 14 }.Contains(billType))
            {
                return true;
            }
            else if (new List<int>() { 34, 201, 712 }.Contains(billType))
            {
                return true;
            }
            else if (new List<int>() { 34, 201, 810 }.Contains(billType))
            {
                return true;
            }

            //直接取价格要自己录入成本的
            else if (new List<int>() { 45, 215 }.Contains(billType) && isCostSet == 1)
            {
                return true;
            }
            else if (new List<int>() { 160 }.Contains(billType) && isCostSet == 1 && inOrOut == false)
            {
                return true;
            }
            //采购单中取成本

            else if ((costPriceBuyBack == "1" && (oldBillNumberID == 0 || oldBillNumberID == -1)) && (new List<int>() { 6 }).Contains(billType))
            {
                // Example: a type 6 row with buy-back "1" and oldBillNumberID 0 returns true here.
                // The same row with oldBillNumberID 55 falls through, returns false at the end,
                // and is then priced by its linked bill. An oldBillNumberID of −5 matches neither
                // test and ends up in the moving-average computation.
                return true;
            }


            else if (costPriceBuyBack == "0" && (new List<int>() { 6 }).Contains(billType))
            {
                return true;
            }
            else if (inOrOut == false && (new List<int>() { 161 }).Contains(billType))
            {
                return true;
            }
            else if ((costPriceBuyBack == "1" && (oldBillNumberID == 0 || oldBillNumberID == -1)) && inOrOut == true && (new List<int>() { 161 }).Contains(billType))
            {
                return true;
            }
            else if (costPriceBuyBack == "0" && (new List<int>() { 161 }).Contains(billType))
            {
                return true;
            }
            //零售退仓单
            else if (inOrOut == false && (new List<int>() { 57 }).Contains(billType))
            {
                return true;
            }
            //调拨出库单
            else if (inOrOut == false && (new List<int>() { 21 }).Contains(billType))
            {
                return true;
            }
            //货品调拨仓调出单
            else if (inOrOut == false && (new List<int>() { 17 }).Contains(billType))
            {
                return true;
            }
            //退仓类型取发货调拨出库单单号成本
            else if ((new List<int>() { 23 }).Contains(billType))
            {
                return false;
            }
            else if (inOrOut == false && (new List<int>() { 16 }).Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 取对账单中的单据类型
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <param name="oldBillNumberID"></param>
        /// <returns></returns>
        public bool isFillBillCostPrice(int billType, bool inOrOut, long oldBillNumberID)
        {
            // Returns true for types 11, 202, 45, 160, 305 and 215 in either direction, and for
            // type 16 when InOrOut is true. Types 6 and 161 return true when they link an original
            // bill, with 161 also requiring InOrOut true.
            if (new List<int>() { 11, 202, 45, 160, 305, 215 }.Contains(billType))
            {
                return true;
            }
            else if (inOrOut == true && new List<int>() { 16 }.Contains(billType))
            {
                return true;
            }
            //采购对账单中退货单
            else if (oldBillNumberID > 0 && (new List<int>() { 6 }).Contains(billType))
            {
                return true;
            }
            else if (inOrOut == true && oldBillNumberID > 0 && new List<int>() { 161 }.Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Prices a return from its original line: from the list first, otherwise from the database
        /// (Bill_BuyBill share fields for type 34, otherwise Main_InOutStockTable). The result is
        /// written into billLists[i], and a price of -1 marks that the original was not found.
        /// </summary>
        public List <BillDetailEntity >  backBillGetRelativeCostPrice(IDbContext  conn,List<BillDetailEntity> billLists, int oldBillType, long oldBillNumberID, long oldBillID, decimal qty, int i, CostingInput costinginput)
        {

            //先取非进货检查库存的情况
            decimal costPrice = 0;
            // The original line is matched on old bill number, bill type and line ID. A
            // zero-quantity return of type 6 or 161 takes the row's own discounted price and
            // total, whichever source was found. Example: an original with qty 10, CostTotal
            // 125.00 and price 12.50 gives −125.00 for a return of −10 and −50.00 for a return of
            // −4.
            decimal costTotal = 0;
            BillDetailEntity relativebillitem = (from item in billLists
                                                 where item.BillNumberID == oldBillNumberID && item.BillType == oldBillType && item.ID == oldBillID
                                                 select item).FirstOrDefault();
            if (relativebillitem != null)
            {
                //20120323 当采购退货单的实际数量录入为零的时候，调整成本单价为采购单成本单价，不用原采购单成本计算，故金额为零
                //20120323 当销售退货单的实际数量录入为零的时候，金额确定与折后金额一致，故成本单价=折后价
                if ((billLists[i].BillType == 6 || billLists[i].BillType == 161) && billLists[i].Qty == 0)
                {
                    costTotal = billLists[i].DiscountTotal;
                    costPrice = billLists[i].DiscountPrice;
                }
                else
                {

                    costPrice = relativebillitem.CostPrice;
                    // A full return (the original's quantity, negated) cancels the original total.
                    if (qty == -1 * relativebillitem.Qty)
                    {
                        costTotal = -1 * relativebillitem.CostTotal;
                    }
                    else
                    {
                        costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                    }

                }

                //在录单的时候 先出的单先关联原单 老的原单的成本也更改
                billLists[i].CostPrice = costPrice;
                billLists[i].CostTotal = costTotal;
            }
            else
            {

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", oldBillNumberID);
                parameters.Add("@intBillType", oldBillType);
                parameters.Add("@intID",oldBillID);



                IHashObject  hashObject;
                if (oldBillType == 34)
                {
                    hashObject = conn.SelectFirstRow(@"SELECT SumSharedPrice    costprice,SumSharedTotal    costtotal,qty FROM Bill_BuyBill 
                                      WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                        ", parameters);
                }
                else
                {
                    hashObject = conn.SelectFirstRow(@"SELECT costprice,costtotal,qty FROM Main_InOutStockTable 
                                      WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                        ", parameters);
                }

                if (hashObject != null)
                {
                    //20120323 当采购退货单的实际数量录入为零的时候，调整成本单价为采购单成本单价，不用原采购单成本计算，故金额为零
                    //20120323 当销售退货单的实际数量录入为零的时候，金额确定与折后金额一致，故成本单价=折后价
                    if ((billLists[i].BillType == 6 ||billLists[i].BillType == 161) && billLists[i].Qty == 0)
                    {
                        costTotal = billLists[i].DiscountTotal;
                        costPrice = billLists[i].DiscountPrice;
                    }
                    else
                    {
                        costPrice = hashObject.GetValue<decimal>("costprice");
                        if (qty == -1 * hashObject.GetValue<decimal>("qty"))
                        {
                            costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                        }
                        else
                        {
                            costTotal = (costPrice * qty).ToFix(costinginput.TotalDigit);
                        }

                    }

                    //在录单的时候 先出的单先关联原单 老的原单的成本也更改
                    billLists[i].CostPrice = costPrice;
                    billLists[i].CostTotal = costTotal;
                }
                else
                {
                    // Only the price is marked −1, and CostTotal keeps its loaded value. Because
                    // costPrice is then −1, DealGoodsStocks sends the row on to its balance-price
                    // and moving-average fallback.
                    billLists[i].CostPrice = -1;
                }
            }
            return billLists;
        }

        /// <summary>
        /// Returns null instead of an empty list when the query throws. Callers pass that on
        /// unchanged.
        /// </summary>
        public List<IniDataEntity> GetIniData(IDbContext  conn, int sid, List<CostingPIDInfo > PTypeList, int costingMethod, string beginDate)
        {
            // The slice start is the as-of date, and PTypeList is sent as a table parameter. The
            // returned rows become the running balances that DealGoodsStocks looks up, updates and
            // extends.
            List<IniDataEntity> iniDatas = null;
            int RetVal = 0;
            string RetMsg = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intSID", sid);
                parameters.Add("@datBeginDate", beginDate);

                parameters.Add("@PTypeList", PTypeList.ToDataTable());

                //更改写超时时间
                iniDatas = conn.Query<IniDataEntity >("GP_Costing_GetIniData", parameters, conn.Transaction, false, 3600 * 1000, CommandType.StoredProcedure).ToList ();

            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.ToString());

            }
            if (RetVal < 0)
            {
                this.Logger.Error(RetMsg.ToString());
            }
            return iniDatas;
        }

        /// <summary>
        /// Uses the same call pattern as GetIniData, against GP_Costing_GetOriginalIniData.
        /// DealGoodsStocks does not change these rows and passes them to each ComputeCostPrice
        /// call. A query failure is logged and gives null instead of a list.
        /// </summary>
        public List<OriginalIniDataEntity> GetOriginalIniData(IDbContext  conn,int sid, List<CostingPIDInfo > PTypeList, int costingMethod, string beginDate)
        {
            List<OriginalIniDataEntity> originIniData = null;
            int RetVal = 0;
            string RetMsg = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intSID", sid);
                parameters.Add("@datBeginDate", beginDate);

   
                parameters.Add("@PTypeList" ,PTypeList.ToDataTable());

                //更改写超时时间
                originIniData = conn.Query<OriginalIniDataEntity>("GP_Costing_GetOriginalIniData", parameters, conn.Transaction, false, 3600 * 1000, CommandType.StoredProcedure).ToList ();

            }
            catch (Exception ex)
            {
                this.Logger.Error(ex.ToString());

            }
            if (RetVal < 0)
            {
                this.Logger.Error(RetMsg.ToString());
            }
            return originIniData;
        }

        /// <summary>
        /// Returns true only for InOrOut false rows of types 703, 704, 802, 803 and 805. Inbound
        /// rows, types 705 and 804 in either direction, and all other types give false, so the
        /// explicit false branches return the same result as the final else.
        /// </summary>
        public bool isUseRelativeCostPrice(int billType, bool inOrOut)
        {
            if (new List<int>() { 703 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 703 }.Contains(billType) && !inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 704 }.Contains(billType) && !inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 704 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 705 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 705 }.Contains(billType) && !inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 802 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 802 }.Contains(billType) && !inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 803 }.Contains(billType) && !inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 803 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 804 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 804 }.Contains(billType) && !inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 805 }.Contains(billType) && inOrOut)
            {
                return false;
            }
            else if (new List<int>() { 805 }.Contains(billType) && !inOrOut)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Pairs the two halves of one line by the workshop or subcontract flag, which is set by
        /// bill type (703, 704 and 705 for workshop; 802, 803 and 804 for subcontract). The current
        /// half gets the negated cost of its partner. nowitem is assumed to be in the list.
        /// </summary>
        public BillDetailEntity GetRelativeCostPrice(IDbContext  conn,List<BillDetailEntity> billLists, int nowBillType, long nowBillNumberID, long nowBillID, decimal qty, int i)
        {
            // The flags decide which half of the line is the partner. Example: type 703 looks for
            // the half with IsWorkShop 0 and returns the half with IsWorkShop 1, while 704 and 705
            // do the reverse. Types 802, 803 and 804 do the same with IsSubcontract. For other
            // types both flags stay 0, so the partner and the current row are the same line.
            int isWorkShop = 0;
            int isSubcontract = 0;
            int nowIsWorkShop = 0;
            int nowIsSubcontract = 0;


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


            BillDetailEntity relativeitem = (from item in billLists
                                             where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                             && item.ID == nowBillID && item.IsWorkShop == isWorkShop && item.IsSubcontract == isSubcontract
                                             select item).FirstOrDefault();

            BillDetailEntity nowitem = (from item in billLists
                                        where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                        && item.ID == nowBillID && item.IsWorkShop == nowIsWorkShop && item.IsSubcontract == nowIsSubcontract
                                        select item).FirstOrDefault();

            // Without a listed partner, V_InOutStockTable supplies one with the same flags. If
            // that also finds nothing, nowitem is returned with its loaded cost. The total is
            // negated in full whatever the quantities, so a partner CostTotal of −120.00 gives
            // 120.00.
            if (relativeitem == null)
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", nowBillNumberID);
                parameters.Add("@intBillType", nowBillType);
                parameters.Add("@intID", nowBillID);
                parameters.Add("@IsWorkShop", isWorkShop);
                parameters.Add("@IsSubcontract", isSubcontract);

                IHashObject  hashObject = conn.SelectFirstRow(@"SELECT costprice,costtotal,qty FROM V_InOutStockTable
                                      WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                      AND IsWorkShop=@IsWorkShop AND IsSubcontract=@IsSubcontract
                                        ", parameters);

                if (hashObject != null)
                {
                    nowitem.CostPrice = hashObject.GetValue<decimal>("costprice");
                    nowitem.CostTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                }
            }
            else
            {
                nowitem.CostTotal =  -1 * relativeitem.CostTotal;
                nowitem.CostPrice = relativeitem.CostPrice;
            }


            return nowitem;
        }

        /// <summary>
        /// Type 805 takes its cost from the original subcontract line, first from the list and then
        /// from Main_InOutStockTable_Subcontract. A partial quantity is priced at the original
        /// price.
        /// </summary>
        public BillDetailEntity GetSubcontractReceiveCostPrice(IDbContext  conn, List<BillDetailEntity> billLists, int oldBillType, long oldBillNumberID, long oldBillID, int nowBillType, long nowBillNumberID, long nowBillID, decimal qty, int i, CostingInput costinginput)
        {
            // Both halves are looked up with IsSubcontract 1 and IsWorkShop 0: the partner by the
            // old bill keys and the current row by the new ones. The exact-return test uses
            // nowitem.Qty, the row's stored quantity. Example: a partner with qty 8 and total
            // 64.00 gives −64.00 for current qty −8, and −24.00 for current qty −3 at price 8.00.
            int isWorkShop = 0;
            int isSubcontract = 1;
            int nowIsWorkShop = 0;
            int nowIsSubcontract = 1;

            BillDetailEntity relativeitem = (from item in billLists
                                             where item.BillNumberID == oldBillNumberID && item.BillType == oldBillType
                                             && item.ID == oldBillID && item.IsWorkShop == isWorkShop && item.IsSubcontract == isSubcontract
                                             select item).FirstOrDefault();


            BillDetailEntity nowitem = (from item in billLists
                                        where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                        && item.ID == nowBillID && item.IsWorkShop == nowIsWorkShop && item.IsSubcontract == nowIsSubcontract
                                        select item).FirstOrDefault();


            if (relativeitem == null)
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", oldBillNumberID);
                parameters.Add("@intBillType", oldBillType);
                parameters.Add("@intID", oldBillID);


                // Main_InOutStockTable_Subcontract is searched by the old keys alone, without the
                // flags. With no hit, the row keeps its loaded cost.
                IHashObject  hashObject = conn.SelectFirstRow(@"SELECT costprice,costtotal,qty FROM Main_InOutStockTable_Subcontract 
                                      WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                        ", parameters);

                if (hashObject != null)
                {
                    nowitem.CostPrice = hashObject.GetValue<decimal>("costprice");
                    if (nowitem.Qty == -1 * hashObject.GetValue<decimal>("qty"))
                    {
                        nowitem.CostTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                    }
                    else
                    {
                        nowitem.CostTotal = (nowitem.Qty * nowitem.CostPrice).ToFix(costinginput.TotalDigit);
                    }
                }
            }
            else
            {
                nowitem.CostPrice = relativeitem.CostPrice;
                if (nowitem.Qty == -1 * relativeitem.Qty)
                {
                    nowitem.CostTotal = -1 * relativeitem.CostTotal;
                }
                else
                {
                    nowitem.CostTotal = (nowitem.Qty * nowitem.CostPrice).ToFix(costinginput.TotalDigit);
                }
            }

            return nowitem;

        }

        /// <summary>
        /// 是不是用工厂生产成本计算
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="inOrOut"></param>
        /// <returns></returns>
        public bool isUseWorkShopCostPrice(int billType, bool inOrOut)
        {
            // Returns true for type 704 when InOrOut is true and for types 705 and 711 in either
            // direction. DealGoodsStocks checks it only after isUseSubcontractCostPrice has
            // returned false.
            if (new List<int>() { 704 }.Contains(billType) && inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 705 }.Contains(billType))
            {
                return true;
            }
            else if (new List<int>() { 711 }.Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true for types 805 and 803 when InOrOut is true, and for 804 and 809 in either
        /// direction. A true result sends a row still priced at −1 to GetSubcontractCostPrice
        /// together with the row's DealBID, the field that also keys subcontract balances.
        /// </summary>
        public bool isUseSubcontractCostPrice(int billType, bool inOrOut)
        {
            if (new List<int>() { 805 }.Contains(billType) && inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 803 }.Contains(billType) && inOrOut)
            {
                return true;
            }
            else if (new List<int>() { 804 }.Contains(billType))
            {
                return true;
            }
            else if (new List<int>() { 809 }.Contains(billType))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the ref cost values from the row matching the given keys and isProduct. If neither
        /// the list nor the database has it, the ref values are left unchanged.
        /// </summary>
        public void GetSubcontractReceiveBillInfo(
           IDbContext  conn, 
            List<BillDetailEntity> billLists,
            long nowBillNumberID,
            int nowBillType,
            long nowBillID,
            int isProduct,
            decimal qty,
           ref decimal costPrice,
           ref decimal costTotal,
             CostingInput costinginput)
        {


            // DealGoodsStocks passes the row's old bill keys, so the "now" parameters here
            // identify the original line. The list match also requires the same IsProduct, but the
            // Main_InOutStockTable fallback ignores it. Example: an original with qty 6 and
            // CostTotal 30.00 gives −30.00 for current qty −6, and −10.00 for qty −2 at price
            // 5.00.
            BillDetailEntity relativeitem = (from item in billLists
                                             where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                             && item.ID == nowBillID && item.IsProduct == isProduct
                                             select item
                                      ).FirstOrDefault();

            if (relativeitem != null)
            {
                costPrice = relativeitem.CostPrice;
                if (relativeitem.Qty == -qty)
                {
                    costTotal = -1 * relativeitem.CostTotal;
                }
                else
                {
                    costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                }
            }
            else
            {

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", nowBillNumberID);
                parameters.Add("@intBillType", nowBillType);
                parameters.Add("@intID", nowBillID);


                IHashObject  hashObject = conn.SelectFirstRow(@"SELECT costprice,costtotal,qty FROM Main_InOutStockTable 
                                      WHERE BillNumberID=@intBillNumberID AND BillType=@intBillType AND ID=@intID
                                        ", parameters);



                if (hashObject != null)
                {
                    costPrice = hashObject.GetValue<decimal>("costprice");

                    if (hashObject.GetValue<decimal>("qty") == -qty)
                    {
                        costTotal = -1 * hashObject.GetValue<decimal>("costtotal");
                    }
                    else
                    {
                        costTotal = (qty * costPrice).ToFix(costinginput.TotalDigit);
                    }
                }
            }

        }

        /// <summary>
        /// 成品的原料成本
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public decimal GetMaterialCost(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID)
        {

            // Sums CostTotal over the material rows (IsProduct 0) tied to the product row, giving
            // 0 when there are none. The values are read from the list as it stands, so the result
            // depends on whether those rows were repriced earlier in this pass. The caller negates
            // the sum.
            decimal materialcost = 0;
            materialcost = 0;
            IEnumerable<BillDetailEntity> itemList = (from item in billLists
                                                      where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                      && item.RelativeProductRowID == relativeProductRowID && item.IsProduct == 0
                                                                  select item
                                          );
            materialcost = itemList.Sum(item => item.CostTotal);
            return materialcost;

        }

        /// <summary>
        /// 取成品确认数量
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public decimal GetProductConfirmQty(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID)
        {

            // Adds up Qty over the product rows (IsProduct 1) with the same bill, type and product
            // row. No match gives 0.
            IEnumerable<BillDetailEntity> itemList = (from item in billLists
                                                      where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                      && item.RelativeProductRowID == relativeProductRowID && item.IsProduct == 1
                                                      select item
                                        );
            decimal productQty = itemList.Sum(item => item.Qty);
            return productQty;
        }

        /// <summary>
        /// 取成品的最大的业务单号
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <returns></returns>
        public long GetProductMaxBillID(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID)
        {

            // Counts only product rows with a positive ShareRate and returns 0 when there are
            // none. In DealGoodsStocks, the row with this ID takes the remainder of the material
            // cost instead of its rounded share.
            IEnumerable<BillDetailEntity> itemList = (from item in billLists
                                                      where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                      && item.RelativeProductRowID == relativeProductRowID && item.IsProduct == 1 && item.ShareRate > 0
                                                      select item
                                       );

            long maxBillID = 0;
            if (itemList.Count() != 0)
            {
                maxBillID = itemList.Max(item => item.ID);
            }
            return maxBillID;
        }

        /// <summary>
        /// 取成品的已完工的原料成本
        /// </summary>
        /// <param name="billLists"></param>
        /// <param name="nowBillNumberID"></param>
        /// <param name="nowBillType"></param>
        /// <param name="relativeProductRowID"></param>
        /// <param name="nowBillID"></param>
        /// <returns></returns>
        public decimal GetBeforeMaterialCost(List<BillDetailEntity> billLists, long nowBillNumberID, int nowBillType, long relativeProductRowID, long nowBillID)
        {

            // Adds up the material share already given to products with a lower ID and a positive
            // ShareRate. Their CostTotal was written with a fee on top (TotalFee for 804, OtherFee
            // otherwise), so that fee is taken off again. Example: materials 300.00 and two
            // products at 50 percent, the first stored as 150.00 plus fee 20.00 = 170.00. This
            // returns 150.00, and the last product gets 300.00 − 150.00 = 150.00 plus its own fee.
            IEnumerable<BillDetailEntity> itemList = (from item in billLists
                                                      where item.BillNumberID == nowBillNumberID && item.BillType == nowBillType
                                                      && item.RelativeProductRowID == relativeProductRowID && item.IsProduct == 1 && item.ShareRate > 0 && item.ID < nowBillID
                                                      select item
                                       );
            decimal materialcost = 0;
            materialcost = 0;
            if (itemList.Count() != 0)
            {
                if (nowBillType == 804)
                {
                    //委外成本的时候要排除加工费
                    materialcost = itemList.Sum(item => item.CostTotal - item.TotalFee);
                }
                else
                {
                    //加工成本的时候要排除加工费
                    materialcost = itemList.Sum(item => item.CostTotal - item.OtherFee);
                }
            }

            return materialcost;
        }

        #endregion
    }
}
