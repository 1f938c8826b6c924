/*
 * Runs the checks that come before saving a bill, against the database. Each check reports failure
 * by raising a BillHandleResultException through ThrowError, ThrowConfirm or ThrowConfirmWithDt
 * rather than by returning a value. The injected IDbContext is kept for the object's life and used
 * by the checks, but CheckBillDateWhenStypeIndependentOpen queries through a context passed in as
 * an argument. The two index validators call the Web_BeforeSaveIndexValidate stored procedure,
 * turn its negative return codes into messages, and then run three IDogsAppService checks in
 * sequence. The bill-code checks look for a duplicate code in the bill type's index table, the
 * dispatch, task and hand-over checks report referenced rows that are unaudited, stopped or gone,
 * and the virtual stock checks pass detail rows to stored procedures and surface any rows those
 * return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
namespace TelriDor.Web.BillPublicService.CommonDomain
{
    public class CommonDomainValidator
    {

        /// <summary>
        /// Set once by the constructor and shared by the checks below.
        /// CheckBillDateWhenStypeIndependentOpen declares a parameter with the same name, which
        /// hides this property inside that method.
        /// </summary>
        protected IDbContext dbContext { get; set; }

        public CommonDomainValidator(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <summary>
        /// 在单据保存时的校验
        /// </summary>
        /// <param name="billdate">单据日期</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="sid">分支机构id</param>
        /// <param name="isini">是否期初单据</param>
        /// <param name="importtype">单据导入操作的一个标记</param>
        public void BeforeModifySaveIndexValidate(string billdate, BillType billtype, int sid, bool isini, int importtype, long billnumberid, bool isAllModify = false)
        {
            // Parameters for Web_BeforeSaveIndexValidate. @returnValue is sent as 0, and the
            // outcome is read from the returnValue and returnMsg columns of the first returned
            // row.
            var parms = new SqlDbParameters();
            parms.Add("@BillDate", billdate);
            parms.Add("@BillType", (int)billtype);
            parms.Add("@SID", sid);
            parms.Add("@IsIni", isini);
            parms.Add("@ImportType", importtype);
            parms.Add("@returnValue", 0);
            // Unlike BeforeSaveIndexValidate, which sends 0 and omits @isAllModify, this passes
            // the caller's bill number and flag.
            parms.Add("@BillNumberID", billnumberid);
            parms.Add("@isAllModify", isAllModify);

            dynamic rs = dbContext.QueryFirstOrDefault("Web_BeforeSaveIndexValidate", parms,
                commandType: CommandType.StoredProcedure);

            // Both columns are read through dynamic binding, so a missing column shows up at run
            // time, not at compile time.
            int value = rs.returnValue;
            String rmg = rs.returnMsg;
            // Only negative codes are errors. Each ThrowError below raises its message when its
            // condition is true, so the first matching code wins. A negative code not listed, such
            // as -5, raises nothing here and goes on to the service checks.
            if (value < 0)
            {
                BillHandleResultException.ThrowError(value == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");

                // Codes -2 and -4 are ignored for opening bills (isini true), while -8 is raised
                // whatever isini is.
                BillHandleResultException.ThrowError(value == -2 && !isini, "录单日期小于本期开始日期，不能保存！");

                BillHandleResultException.ThrowError(value == -3, "系统检测到您绑定的加密狗信息发生异常，请确定后，重新登录软件(-1003)！");

                BillHandleResultException.ThrowError(value == -4 && !isini, "录单日期必须与当前日期一致，请确认后重试！");

                BillHandleResultException.ThrowError(value == -8, "期初单据录单日期大于本期开始日期，不能保存！");

                BillHandleResultException.ThrowError(value == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");

                // Any code of -200 or lower shows the procedure's own returnMsg text; for example,
                // -250 shows returnMsg unchanged. BeforeSaveIndexValidate has no such branch.
                BillHandleResultException.ThrowError(value <= -200, rmg);
            }

            // Resolved from the IoC container under an empty key on every call.
            var dogsvc = IocInstance.Resolve<IDogsAppService>("");

            // The three service checks run in this order, even when returnValue was 0 or positive.
            // They stop at the first result whose Code is not exactly "SUCCESS" and show that
            // result's Msg.
            var rainfo = dogsvc.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

            rainfo = dogsvc.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

            // The account check receives the master database name from ConnectionUtils.
            rainfo = dogsvc.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

        }

        /// <summary>
        /// 在单据保存之前 错误日读取
        /// </summary>
        /// <param name="billdate">单据日期</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="sid">分支机构id</param>
        /// <param name="isini">是否期初单据</param>
        /// <param name="importtype">单据导入操作的一个标记</param>
        public void BeforeSaveIndexValidate(string billdate, BillType billtype, int sid, bool isini, int importtype)
        {
            // Same flow as BeforeModifySaveIndexValidate, with four differences: @BillNumberID is
            // 0, @isAllModify is not sent, returnMsg is never read, and codes of -200 or lower
            // raise nothing.
            var parms = new SqlDbParameters();
            parms.Add("@BillDate", billdate);
            parms.Add("@BillType", (int)billtype);
            parms.Add("@SID", sid);
            parms.Add("@IsIni", isini);
            parms.Add("@ImportType", importtype);
            parms.Add("@returnValue", 0);
            parms.Add("@BillNumberID", 0);

            dynamic rs = dbContext.QueryFirstOrDefault("Web_BeforeSaveIndexValidate", parms,
                commandType: CommandType.StoredProcedure);

            int value = rs.returnValue;
            if (value < 0)
            {
                BillHandleResultException.ThrowError(value == -1, "您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！");

                BillHandleResultException.ThrowError(value == -2 && !isini, "录单日期小于本期开始日期，不能保存！");

                // This -3 text ends with (-1004), where the modify path uses (-1003), so the shown
                // message tells the two callers apart.
                BillHandleResultException.ThrowError(value == -3, "系统检测到您绑定的加密狗信息发生异常，请确定后，重新登录软件！(-1004)");

                BillHandleResultException.ThrowError(value == -4 && !isini, "录单日期必须与当前日期一致，请确认后重试！");

                BillHandleResultException.ThrowError(value == -8, "期初单据录单日期大于本期开始日期，不能保存！");

                BillHandleResultException.ThrowError(value == -102, "您的激活账套总数已超出限制,请与您的系统管理员联系！");
            }

            var dogsvc = IocInstance.Resolve<IDogsAppService>("");

            var rainfo = dogsvc.ValidateDogInfo(dbContext);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

            rainfo = dogsvc.ValidateToken(dbContext);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

            rainfo = dogsvc.ValidateAccount(dbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(rainfo.Code != "SUCCESS", rainfo.Msg);

        }

        /// <summary>
        /// 非总账也分支结账的控制
        /// [1]期初
        /// [2]单据日期不得早于当月
        /// [3]单据日期不得晚于当月
        /// [4]单据日期不能小于按单位设置的冻结日期
        /// </summary>
        public void CheckBillDateWhenStypeIndependentOpen(IDbContext dbContext, int sid, bool isini, string billdate, bool draft, BillType billtype)
        {
            // Start date of the branch's current period, selected by the monthno label rather than
            // by a date range.
            string sql = "select startdate from Sys_MonthProc where sid=@sid and monthno='本期'";
            dynamic slastsec = dbContext.QueryFirstOrDefault(sql, new { sid });
            // When the branch has no such row, ldate is DateTime.MinValue. No bill date can be
            // earlier than that, so the next check never fires, while an opening bill with any
            // real date is later and fails the check after it.
            dynamic ldate = slastsec != null ? slastsec.startdate : DateTime.MinValue;

            // Ordinary bills dated before the period start are rejected. Opening bills and the six
            // order, stock-check, request and price query/response types listed here are exempt.
            // For example, a bill of another type dated the day before the start fails, while a
            // SALEORDER_VCHTYPE bill with the same date passes.
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < ldate && !isini && billtype != BillType.SALEORDER_VCHTYPE && billtype != BillType.BUYORDER_VCHTYPE &&
                                                 billtype != BillType.StockCheck_VCHTYPE && billtype != BillType.BUYREQUESTBILL_VCHTYPE && billtype != BillType.PRICEQUERY_VCHTYPE && billtype != BillType.PRICERESPONSE_VCHTYPE
                                                 , "录单日期小于本期开始日期，不能保存！");
            // Opening bills face the reverse rule: a date later than the period start fails, and
            // the start date itself passes.
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > ldate && isini, "期初单据录单日期大于本期开始日期，不能保存！");

            #region 冻结日期  +  会计年度
            // Only the first row of Sys_FrozenBusiness is read, and with no row the frozen-date
            // rule is skipped. Drafts are exempt from this rule.
            string sqlstr = "SELECT FrozenDate  FROM Sys_FrozenBusiness";
            var frozenDate = dbContext.QueryFirstOrDefault(sqlstr);

            if (frozenDate != null)
            {
                DateTime ffrozendate = frozenDate.FrozenDate;
                BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < ffrozendate && !draft, "单据日期小于业务冻结时间，不能执行此操作！");
            }
            #endregion

            #region
            // The latest accounting period, ordered by year and then period number, supplies the
            // end date that non-draft bills may not pass. The six types excluded above are exempt.
            // With an empty ac_period table the limit is DateTime.MinValue, so every such bill
            // fails.
            string sql2 = "SELECT top 1 fend from  ac_period order by fyear desc, fperiod desc";
            var lddate = dbContext.QueryFirstOrDefault(sql2);
            dynamic ldate2 = lddate != null ? Convert.ToDateTime(lddate.fend) : DateTime.MinValue;
            BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > ldate2 && !draft && billtype != BillType.SALEORDER_VCHTYPE && billtype != BillType.BUYORDER_VCHTYPE &&
                                                 billtype != BillType.StockCheck_VCHTYPE && billtype != BillType.BUYREQUESTBILL_VCHTYPE && billtype != BillType.PRICEQUERY_VCHTYPE && billtype != BillType.PRICERESPONSE_VCHTYPE
                , "单据日期不在设置的会计期间内，请在“系统管理→其他→会计期间维护”中（换行）通过点击【增加最大年度】进行最新会计期间的设置！");
            #endregion

            // The branch start-period checks below run only when the StypeIndependentOpen setting
            // is on.
            if (UserConfigSetting.StypeIndependentOpen)
            {
                // The branch's configured start year and start period come from two separate
                // lookups, keyed by configname 'FYear' and 'Period'.
                dynamic sfyear = dbContext.QueryFirstOrDefault(" select value as SFYear from sys_stype_userconfig ssu inner join Sys_SType_Config ssc on ssu.configno=ssc.configno where configname='FYear' and sid=@SID", new { sid });
                dynamic speriod = dbContext.QueryFirstOrDefault(" select value as sfperiod from sys_stype_userconfig ssu inner join Sys_SType_Config ssc on ssu.configno=ssc.configno where configname='Period' and sid=@SID", new { sid });

                // A missing or zero year or period raises the not-set error, so the fallbacks to 0
                // below only guard the dynamic reads.
                BillHandleResultException.ThrowError(sfyear == null || sfyear.Count == 0 || sfyear.SFYear == 0 || speriod == null || speriod.Count == 0 || speriod.sfperiod == 0
                    , "本单对应分支机构未设置启用期间！");

                dynamic fperiod = speriod != null ? speriod.sfperiod : 0;
                dynamic fyear = sfyear != null ? sfyear.SFYear : 0;
                dynamic fbegin = dbContext.QueryFirstOrDefault("select fbegin from ac_period where fperiod=@fperiod and fyear=@fyear", new { fperiod, fyear });
                // If ac_period has no row for that year and period, the method returns without
                // comparing the bill date.
                if (fbegin == null || fbegin.Count == 0)
                {
                    return;
                }

                dynamic begindate = fbegin.fbegin;
                // Opening bills must not be dated after the begin date of the start period, and
                // other bills must not be dated before it. For example, if period 3 begins on the
                // first of a month, an ordinary bill dated the last day of the previous month
                // fails, and the message names period 3.
                if (isini)
                {
                    BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) > begindate, string.Format("录单日期不能大于分支机构的启用期间（{0}期），请调整录单日期！", fperiod));
                }
                else
                {
                    BillHandleResultException.ThrowError(Convert.ToDateTime(billdate) < begindate, string.Format("单据日期不能早于分支机构的启用期间（{0}期），请调整单据日期！", fperiod));
                }
            }
        }

        /// <summary>
        /// 检查账套是否已激活
        /// </summary>
        public void CheckAccountActived(int tenantID)
        {
            // Stays 0 when no master database name is configured, so in that case the check fails
            // without querying.
            int actived = 0;
            if (!string.IsNullOrEmpty(ConnectionUtils.GetFxMasterDBName))
            {
                // The master database name is placed into the SQL as a bracketed identifier; only
                // the tenant id is passed as a parameter.
                string sqlStr = string.Format(@"SELECT TOP 1 actived FROM [{0}].dbo.FMD_AccountList where id=@tenantID", ConnectionUtils.GetFxMasterDBName);
                var param = new SqlDbParameters();
                param.Add("@tenantID", tenantID);
                actived = dbContext.ExecuteSingle(0, sqlStr, param);
            }
            // Only a value of exactly 1 counts as active; any other value raises the error.
            BillHandleResultException.ThrowError(!(actived == 1), "您的账套没有被激活，不允许保存草稿及过账，请确认后重试！");

        }

        /// <summary>
        /// 单据类型是否需要检查【单据编号】
        /// </summary>
        public void CheckBillCode(BillType billtype, string billcode, long billnumberid)
        {

            //采购订单商城
            if (billtype == BillType.BUY_QCItemsBILL_VCHTYPE || billtype == BillType.SELFMADE_QCITEMSBILL_VCHTYPE || billtype == BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE)
            {
                // These three QC item bill types skip the duplicate-code check entirely.
                return;
            }

            System.Text.StringBuilder sql = new System.Text.StringBuilder(100);
            // Searches the bill type's index table for a row with the same code and the same type.
            sql.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode", BillIndexHelper.GetIndexTableName(billtype));
            sql.Append(" AND billtype=@billtype ");
            // A new bill (billnumberid 0) matches any existing row. When editing, for example with
            // billnumberid 1205, that bill's own row is excluded, so re-saving with an unchanged
            // code passes.
            if (billnumberid > 0)
            {
                sql.Append(" AND BillNumberID <> @billnumberid");
            }

            object rs = dbContext.QueryFirstOrDefault(sql.ToString(), new { billnumberid, billcode , billtype = billtype.ToInt() });
            // Raised as a hard error only when a duplicate exists and BillCodeAllowRepeat is off.
            // Drafts count as duplicates here, unlike in the two confirm variants below when
            // BillCodeCreateTime is "2".
            BillHandleResultException.ThrowError(rs != null && !UserConfigSetting.BillCodeAllowRepeat
                                                 , string.Format("系统数据库中已经存在与 [ {0} ] 相同编号的单据，不允许保存", billcode));
        }

        /// <summary>
        /// 单据类型是否需要检查【单据编号】
        /// </summary>
        public void CheckBillCodeWithConfirm(BillType billtype, string billcode, long billnumberid)
        {

            //采购订单商城
            if (billtype == BillType.BUY_QCItemsBILL_VCHTYPE || billtype == BillType.SELFMADE_QCITEMSBILL_VCHTYPE || billtype == BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE)
            {
                return;
            }

            System.Text.StringBuilder sql = new System.Text.StringBuilder(100);
            string IndexTableName = BillIndexHelper.GetIndexTableName(billtype);
            // When BillIndexHelper gives no table for the type, BillTypeOfTable supplies one.
            if (IndexTableName.IsNullOrWhiteSpace())
            {
                IndexTableName = BillTypeOfTable.GetIndexTable(billtype);
            }
            sql.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode", IndexTableName);
            sql.Append(" AND billtype=@billtype ");
            if (billnumberid > 0)
            {
                sql.Append(" AND BillNumberID <> @billnumberid");
            }

            //增加草稿条件只有在系统参数设置中选择【审核后生成单号】项时生效
            if(UserConfigSetting.BillCodeCreateTime == "2" 
                && IndexTableName != "Bill_OrderIndex"
                && IndexTableName != "Bill_SubcontractOrderIndex"
                && IndexTableName != "Bill_SelfMadeOrderIndex"
                && IndexTableName != "Bill_InvoiceIndex"
                && IndexTableName != "Bill_AllotRequestIndex"
                && IndexTableName != "SerialAdjustIndex"
                && IndexTableName != "Bill_RequestIndex"
                && IndexTableName != "Bill_AskResponsePriceIndex"
                && IndexTableName != "Bill_SelfMadeDispatchIndex"
                && IndexTableName != "Bill_SelfMadeHandOverIndex"
                && IndexTableName != "Bill_SelfMadeTicketIndex"
                )
            {
                sql.Append(" AND draft = 0");
            }

            object rs = dbContext.QueryFirstOrDefault(sql.ToString(), new { billnumberid, billcode ,billtype = billtype.ToInt() });
            // Raised as a confirmation rather than an error: the message asks whether the system
            // should generate a new code, and MsgType.WithRecode marks the kind of response.
            BillHandleResultException.ThrowConfirm(rs != null && !UserConfigSetting.BillCodeAllowRepeat
                                                   , string.Format("【{0}】单据编号重复，不能保存过账。是否由系统自动生成新的单据编号？", billcode), Core.Billings.MsgType.WithRecode);
        }


        /// <summary>
        /// 单据类型是否需要检查【单据编号】
        /// </summary>
        public void CheckBillCodeWithAuto(BillType billtype, string billcode, long billnumberid)
        {

            //采购订单商城
            if (billtype == BillType.BUY_QCItemsBILL_VCHTYPE)
            {
                return;
            }

            System.Text.StringBuilder sql = new System.Text.StringBuilder(100);
            string IndexTableName = BillIndexHelper.GetIndexTableName(billtype);
            sql.AppendFormat("SELECT 1 FROM {0} WHERE BillCode = @billcode", IndexTableName);
            sql.Append(" AND billtype=@billtype ");
            if (billnumberid > 0)
            {
                sql.Append(" AND BillNumberID <> @billnumberid");
            }

            //增加草稿条件只有在系统参数设置中选择【审核后生成单号】项时生效
            if (UserConfigSetting.BillCodeCreateTime == "2" 
                && IndexTableName != "Bill_SubcontractOrderIndex"
                && IndexTableName != "Bill_SelfMadeOrderIndex"
                && IndexTableName != "Bill_OrderIndex"
                && IndexTableName != "Bill_InvoiceIndex"
                && IndexTableName != "Bill_AllotRequestIndex"
                && IndexTableName != "SerialAdjustIndex"
                && IndexTableName != "Bill_RequestIndex"
                && IndexTableName != "Bill_AskResponsePriceIndex"
                && IndexTableName != "Bill_SelfMadeDispatchIndex"
                && IndexTableName != "Bill_SelfMadeHandOverIndex"
                && IndexTableName != "Bill_SelfMadeTicketIndex"
                )
            {
                sql.Append(" AND draft = 0");
            }

            object rs = dbContext.QueryFirstOrDefault(sql.ToString(), new { billnumberid, billcode, billtype = billtype.ToInt() });
            // This uses MsgType.WithRecodeAuto, where CheckBillCodeWithConfirm uses
            // MsgType.WithRecode. Otherwise the text and conditions match, apart from the table-name
            // fallback.
            BillHandleResultException.ThrowConfirm(rs != null && !UserConfigSetting.BillCodeAllowRepeat
                                                   , string.Format("【{0}】单据编号重复，不能保存过账。是否由系统自动生成新的单据编号？", billcode), Core.Billings.MsgType.WithRecodeAuto);
        }

        public void CheckAcItems(int aid1, int sid)
        {

        }

        /// <summary>
        /// 检查工序交接单是否审核
        /// </summary>
        public void CheckHandOverBillIndex(int BillType, long BillNumberID)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Looks only for an unaudited (IfAudit=0) row for this bill. A null result means no
            // such row, so an audited or absent hand-over bill passes.
            sqlStr = "SELECT TOP 1 BillCode FROM Bill_SelfMadeHandOverIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IfAudit=0";
            pars.Add("@BillNumberID", BillNumberID); pars.Add("@BillType", BillType);
            var BillCode = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (BillCode != null)
            {
                BillHandleResultException.ThrowError(string.Format("工序交接单【{0}】没有审核，请确认后重试！", BillCode));
            }
        }

        /// <summary>
        /// 检查派工单是否审核和中止
        /// </summary>
        public void CheckDispatchBillIndex(int BillType, long BillNumberID)
        {
            string sqlStr = "";
            string sqlStr2 = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Both queries share one parameter set. The audit query runs first, so a bill that is
            // both unaudited and stopped reports the unaudited message.
            sqlStr = "SELECT TOP 1 BillCode  FROM Bill_SelfMadeDispatchIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IfAudit=0";
            sqlStr2 = "SELECT TOP 1 BillCode  FROM Bill_SelfMadeDispatchIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IsStop=1";
            pars.Add("@BillNumberID", BillNumberID); pars.Add("@BillType", BillType);
            var BillCode = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (BillCode != null)
            {
                BillHandleResultException.ThrowError(string.Format("派工单【{0}】没有审核，请确认后重试！", BillCode));
            }

            var BillCode2 = dbContext.ExecuteScalar<string>(sqlStr2, pars);
            if (BillCode2 != null)
            {
                BillHandleResultException.ThrowError(string.Format("派工单【{0}】已中止，请确认后重试！", BillCode2));
            }

        }

        /// <summary>
        /// 检查任务单是否审核和中止
        /// </summary>
        public void CheckTaskBillIndex(int TaskBillType, long TaskBillNumberID)
        {
            string sqlStr = "";
            string sqlStr2 = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Self-made task bills are looked up in Bill_SelfMadeOrderIndex; every other type
            // value goes to Bill_SubcontractOrderIndex.
            if (TaskBillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                sqlStr = "SELECT TOP 1 BillCode  FROM Bill_SelfMadeOrderIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IfAudit=0";
                sqlStr2 = "SELECT TOP 1 BillCode  FROM Bill_SelfMadeOrderIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IsStop=1";
            }
            else
            {
                sqlStr = "SELECT TOP 1 BillCode  FROM Bill_SubcontractOrderIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IfAudit=0";
                sqlStr2 = "SELECT TOP 1 BillCode  FROM Bill_SubcontractOrderIndex WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND IsStop=1";
            }
            pars.Add("@BillNumberID", TaskBillNumberID); pars.Add("@BillType", TaskBillType);
            var BillCode = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (BillCode != null)
            {
                BillHandleResultException.ThrowError(string.Format("任务单【{0}】没有审核，请确认后重试！", BillCode));
            }

            var BillCode2 = dbContext.ExecuteScalar<string>(sqlStr2, pars);
            if (BillCode2 != null)
            {
                BillHandleResultException.ThrowError(string.Format("任务单【{0}】已中止，请确认后重试！", BillCode2));
            }
        }

        /// <summary>
        /// 检查派工单的产成品是否被删除或修改
        /// </summary>
        public void CheckDispatchBillProduct(int BillType, long BillNumberID, long BillID, int RowIndex)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Checks that the referenced product line still exists by its ID within the dispatch
            // bill. RowIndex is zero-based, so index 0 is reported as row 1.
            sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeDispatchBill 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@BillID";
            pars.Add("@BillNumberID", BillNumberID); pars.Add("@BillType", BillType);
            pars.Add("@BillID", BillID);
            string ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr == null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行派工单的产成品已被删除或修改，请确认后重试！", RowIndex + 1));
            }
        }

        /// <summary>
        /// 检查派工单的工序流程是否被删除或派工单是否被中止
        /// </summary>
        public void CheckDispatchBillProcedureFlow(int BillType, long BillNumberID, long BillID, int RowIndex)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeDispatchBill_ProcedureFlow 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@BillID";
            pars.Add("@BillNumberID", BillNumberID); pars.Add("@BillType", BillType);
            pars.Add("@BillID", BillID);
            string ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr == null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行派工单的工序流程已被删除或修改，请确认后重试！", RowIndex + 1));
            }

            // The second query reports a flow row whose product line, matched on BillNumberID and
            // RelativeProductRowID, is stopped (IsStop = 1). It reuses pars, so @BillID still
            // holds the flow row ID.
            sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeDispatchBill_ProcedureFlow A
                        INNER JOIN Bill_SelfMadeDispatchBill B
                        ON A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID
                        WHERE A.BillNumberID=@BillNumberID AND A.BillType=@BillType AND A.ID=@BillID AND B.IsStop = 1";
            ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr != null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行派工单的产成品已被中止，请确认后重试！", RowIndex + 1));
            }
        }

        /// <summary>
        /// 检查任务单的工序流程是否被删除或任务单是否被中止
        /// </summary>
        public void CheckTaskBillProcedureFlow(int BillType, long BillNumberID, long BillID, int RowIndex)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Uses the self-made task bill tables for whatever BillType is passed; the type only
            // filters the rows.
            sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeTaskBill_ProcedureFlow 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@BillID";
            pars.Add("@BillNumberID", BillNumberID); pars.Add("@BillType", BillType);
            pars.Add("@BillID", BillID);
            string ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr == null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行任务单的工序流程已被删除或修改，请确认后重试！", RowIndex + 1));
            }

            // Same stop test as the dispatch version, joined to Bill_SelfMadeTaskBill_Product on
            // BillNumberID and RelativeProductRowID, reusing the same parameters.
            sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeTaskBill_ProcedureFlow A
                        INNER JOIN Bill_SelfMadeTaskBill_Product B
                        ON A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID
                        WHERE A.BillNumberID=@BillNumberID AND A.BillType=@BillType AND A.ID=@BillID AND B.IsStop = 1";
            ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr != null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行任务单的产成品已被中止，请确认后重试！", RowIndex + 1));
            }
        }

        /// <summary>
        /// 检查任务单的产成品是否被删除或修改
        /// </summary>
        public void CheckTaskBillProduct(int TaskBillType, long TaskBillNumberID, long TaskBillID, int RowIndex)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Chooses the product table by task type, as CheckTaskBillIndex does: self-made for
            // SELFMADE_TASKBILL_VCHTYPE, otherwise subcontract.
            if (TaskBillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeTaskBill_Product 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@TaskBillID";
            }
            else
            {

                sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SubcontractTaskBill_Product
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@TaskBillID";
            }
            pars.Add("@BillNumberID", TaskBillNumberID); pars.Add("@BillType", TaskBillType);
            pars.Add("@TaskBillID", TaskBillID);
            string ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr == null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行任务单的产成品已被删除或修改，请确认后重试！", RowIndex + 1));

            }
        }

        /// <summary>
        /// 检查任务单的物料是否被删除或修改
        /// </summary>
        public void CheckTaskBillMaterial(int TaskBillType, long TaskBillNumberID, long TaskBillID, int RowIndex)
        {
            string sqlStr = "";
            SqlDbParameters pars = new SqlDbParameters();
            // Material lines are checked in the task bill's main detail table, chosen by type in
            // the same way as the product check.
            if (TaskBillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)
            {
                sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SelfMadeTaskBill 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@TaskBillID";
            }
            else
            {

                sqlStr = @"SELECT TOP 1 1 FROM dbo.Bill_SubcontractTaskBill 
                        WHERE BillNumberID=@BillNumberID AND BillType=@BillType AND ID=@TaskBillID";
            }
            pars.Add("@BillNumberID", TaskBillNumberID); pars.Add("@BillType", TaskBillType);
            pars.Add("@TaskBillID", TaskBillID);
            string ReturnStr = dbContext.ExecuteScalar<string>(sqlStr, pars);
            if (ReturnStr == null)
            {
                BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行任务单的物料已被删除或修改，请确认后重试！", RowIndex + 1));

            }
        }
        public void CheckVirtualStock(int operatorID, long billnumberid,int billtype, IList<VirtualStockEntity> virtualdetails)
        {
            // An empty list skips the check and the database call.
            if (virtualdetails.Count > 0)
            {
                // The details are turned into a table-valued parameter of SQL type
                // dbo.TbType_VirtualStock for Web_QueryCompareVirtualStock.
                var details = dbContext.ToTbTable("TbType_VirtualStock", virtualdetails);

                var par = new SqlDbParameters();
                par.Add("@OperatorID", operatorID);
                par.Add("@intBillNumberId", billnumberid);
                par.Add("@intBillType", billtype);
                par.Add("@details", details, "dbo.TbType_VirtualStock");

                DataTable dt = dbContext.QueryDataTable("Web_QueryCompareVirtualStock", par,commandType:CommandType.StoredProcedure);
                // If the procedure returns any rows, they go back through ThrowConfirmWithDt with
                // an empty message and the table attached, marked MsgType.WithVirtualStockConfirm.
                if (dt != null && dt.Rows.Count > 0)
                {
                    BillHandleResultException.ThrowConfirmWithDt(true,string.Empty,MsgType.WithVirtualStockConfirm,dt);
                }

            }

        }

        public void CheckVirtualStockAfterSave(long billnumberid, int billtype, List<VirtualStockEntity> virtualdetails)
        {
            if (virtualdetails.Count > 0)
            {
                var str = string.Empty;

                var par = new SqlDbParameters();
                // The operator comes from SessionManager.EID, not from a parameter. Only
                // @OperatorID and @details are sent, and the details go as a plain DataTable built
                // by ToDataTable.
                par.Add("@OperatorID", SessionManager.EID);
                par.Add("@details", virtualdetails.ToDataTable());
                DataTable dt = dbContext.QueryDataTable("Web_QueryCompareVirtualStockAfterSave", par,commandType:CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Joins the msg column of every row with a blank line between entries; for
                    // example, rows "A", "B" and "C" give "A\n\nB\n\nC".
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            str += dt.Rows[i]["msg"].ToString();
                        }
                        else
                        {
                            str = str + "\n\n" + dt.Rows[i]["msg"].ToString();
                        }
                    }

                    // A single row with an empty msg leaves the string empty, so nothing is
                    // raised. Two or more rows always add separators, so an error follows even
                    // when every msg is empty.
                    if (!string.IsNullOrEmpty(str))
                    {
                        BillHandleResultException.ThrowError(str);
                    }
                }
            }
        }
    }
}
