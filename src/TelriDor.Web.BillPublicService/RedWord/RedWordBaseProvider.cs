/*
 * Reverses ("red-words") a posted blue bill by validating it, marking it reversed and letting
 * subclasses insert the offsetting red bill. It then copies the blue bill's user-defined fields,
 * serials and multi-account rows onto the red bill and records the blue/red link. Stored
 * procedures then reverse stock, list, accounting and balance data. RedWordCore drives a fixed
 * sequence of virtual steps that share state through protected fields: IniParams fills the blue
 * id, bill type, EID and reason, and HandleInsertBill sets RedWordRedBillnumberId, which every
 * later copy and procedure step keys on. When no context is passed in, the class creates,
 * transacts, commits or rolls back, and disposes its own context; a caller's context is used as
 * given. Business-rule failures surface through BillHandleResultException.ThrowError, which raises
 * the given message when its condition holds.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using TelriDor.Web.Config;


namespace TelriDor.Web.BillPublicService.RedWord
{
    /// <summary>
    /// 红冲单据处理基类
    /// </summary>
    public abstract class RedWordBaseProvider
    {
        #region 变量定义
        /// <summary>
        /// True only when IniDbContext created the context itself; it decides whether RedWordCore
        /// begins, commits or rolls back the transaction and disposes the context.
        /// </summary>
        private bool _isIniContext;
        /// <summary>
        /// Context shared by every step; each query passes _dbContext.Transaction so its work joins
        /// whatever transaction the context currently holds.
        /// </summary>
        protected IDbContext _dbContext;
        /// <summary>
        /// Resolved once in the constructor and handed to MultipleAccountManager when multi-account
        /// rows are copied.
        /// </summary>
        protected TelriDor.ILogger _logger;
        /// <summary>
        /// 红冲单据的蓝单单据内码
        /// </summary>
        protected long RedWordBlueBillnumberId;
        /// <summary>
        /// 红冲单据的红单单据内码
        /// </summary>
        protected long RedWordRedBillnumberId;
        /// <summary>
        /// 当前红冲单据的类型
        /// </summary>
        protected BillType RedWordBillType;
        /// <summary>
        /// Copied from the request's IsAllMofiy flag; no base-class step reads it, so it is
        /// available for subclasses to consult.
        /// </summary>
        protected bool IsAllModify;
        /// <summary>
        /// 当前红冲单据的经办人编号
        /// </summary>
        protected int RedWordEID { get; set; }
        /// <summary>
        /// 当前红冲单据的红冲原因
        /// </summary>
        protected string RedReason;

        #endregion

        #region 构造函数
        /// <summary>
        /// Only the logger is resolved here; the database context is chosen per call in
        /// RedWordCore, so one instance carries no open connection between calls.
        /// </summary>
        protected RedWordBaseProvider()
        {
            _logger = IocInstance.Resolve<ILogger>();
        }
        #endregion


        #region 对外入口函数
        /// <summary>
        /// 单据红冲核心处理函数
        /// </summary>
        /// <param name="redWordPageParams">红冲单据参数</param>
        /// <param name="dbContext">数据据连接上下文</param>
        /// <returns></returns>
        public virtual BillResultOutput RedWordCore(RedWordPageParams redWordPageParams, IDbContext dbContext = null)
        {
            //初始化数据库上下文
            IniDbContext(dbContext);
            //初始化参数
            IniParams(redWordPageParams);

            var resultOutput = new BillResultOutput();
            try
            {
                // Validation runs before any transaction is begun, so a rejected bill never opens
                // one.
                RedWordBaseValidation();
            }
            catch
            {
                // The finally block below is not reached from here, so an owned context must be
                // disposed in this handler; the bare throw keeps the original exception and stack.
                if (_isIniContext)
                    _dbContext.Dispose();
                throw;
            }

            // With a caller's context no transaction is begun here; the steps then run in whatever
            // transaction _dbContext.Transaction already holds.
            if (_isIniContext)
                _dbContext.BeginTransaction();
            // Order matters. The index and detail state updates come first, so a second concurrent
            // reversal finds RedWord=1 and fails. HandleInsertBill must run before the relation,
            // stock, list and accounting steps, because they all read RedWordRedBillnumberId,
            // which it sets.
            try
            {
                //更新单据索引主表状态
                HandleUpdateIndexState();

                //更新单据明细主表状态
                HandleUpdateDetailState();

                //处理关联关系数据
                HandleBillRelative();

                //处理库存账数据
                HandleBillStockQty();

                //处理序列号账数据
                HandleBillSerial();

                //处理单据主表和单据明细数据
                HandleInsertBill();

                //处理单据红字关系数据
                HandleRedWordRelation();

                // Stock-ledger reversal; skipped inside the method when the blue bill has no
                // in/out stock rows.
                HandleRedWordInOutStockTable();
                //更新ListTable
                HandleRedWordListTable();

                // Accounting and current-account entries for the red bill are generated from the
                // blue bill's header values.
                HandleRedWordAtype();

                // Account balance totals are written back for the red bill after its accounting
                // entries exist.
                HandleRedWordWriteBackAtype();

                // Last hook inside the transaction, so anything a subclass does here is rolled
                // back with the rest on failure.
                HandleRedWordCustom();
                // Commit and the post-commit hook happen only for an owned context; with a
                // caller's context neither runs, and committing is left to the caller.
                if (_isIniContext)
                {
                    _dbContext.Commit();
                    // Runs after Commit, so its work is outside the reversal's transaction.
                    HandleCommitAfter();
                }

                // The success result carries the blue bill's id, not the new red bill's id.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = RedWordBlueBillnumberId,
                    Type = MsgType.WithOk,
                    Message = "单据红冲成功！"
                });

            }
            catch (Exception ex)
            {
                // Only an owned transaction is rolled back; with a caller's context the exception
                // propagates and the caller decides.
                if (_isIniContext)
                {
                    _dbContext.Rollback();
                }
                throw ex;
            }
            finally
            {
                // Disposes an owned context on both the success and the failure path; a caller's
                // context is never disposed here.
                if (_isIniContext)
                {
                    _dbContext.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// A null argument means this provider owns the context: a new one is created from the
        /// registered factory and _isIniContext is set to true.
        /// </summary>
        private void IniDbContext(IDbContext dbContext)
        {
            _isIniContext = dbContext == null;
            if (_isIniContext)
                _dbContext = IocInstance.Resolve<IDbContextFactory>().Create();
            else
                _dbContext = dbContext;
        }

        /// <summary>
        /// Copies the request into the shared fields; the parameter must not be null.
        /// RedWordRedBillnumberId is not set here but later, in HandleInsertBill.
        /// </summary>
        private void IniParams(RedWordPageParams redWordPageParams)
        {
            RedWordBlueBillnumberId = redWordPageParams.BillnumberId;
            RedWordBillType = redWordPageParams.BillType;
            RedWordEID = redWordPageParams.EID;
            IsAllModify = redWordPageParams.IsAllMofiy;
            RedReason = redWordPageParams.RedReason;

        }
        /// <summary>
        /// 红冲单据验证
        /// </summary>
        protected virtual void RedWordBaseValidation()
        {
            // The common checks run in this order, and the subclass hook RedWordBillValidation
            // comes last, so bill-specific checks only see bills that passed all common rules.
            RedWordValidationAccount();
            RedWordValidationBillIndexState();
			RedWordValidationInvoice();
            RedWordValidationIfYearBill();
            RedWordValidationFinanceReview();
            RedWordValidationMonthProc();
            RedWordValidationFrozeDate();
            RedWordBillValidation();
        }
        /// <summary>
        /// 账套激活验证
        /// </summary>
        protected virtual void RedWordValidationAccount()
        {
            // Stays 0 when no master database name is configured, so the check below then rejects
            // the reversal.
            var count = 0;
            if (!string.IsNullOrEmpty(ConnectionUtils.GetFxMasterDBName))
            {
                // Looks up the current database in the master account list; the value read must be
                // exactly 1, so a missing row or any other value blocks the reversal.
                var sql = string.Format("SELECT TOP 1 actived FROM [{0}].dbo.FMD_AccountList WHERE DBName=@strCurDBName", ConnectionUtils.GetFxMasterDBName);
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("@strCurDBName", _dbContext.Database);
                count = _dbContext.ExecuteSingle<int>(sql,
                sqlParams, _dbContext.Transaction);
            }

            BillHandleResultException.ThrowError(count != 1, "您的账套没有被激活，不允许红冲，请确认后重试！");

        }
        /// <summary>
        /// 验证单据索引表数据状态是否可以进行红冲操作
        /// </summary>
        protected virtual void RedWordValidationBillIndexState()
        {
            // The table name comes from BillTypeOfTable by bill type. The rowlock/updlock hints
            // place an update lock on the blue bill's index row; that lock outlives this statement
            // only if a transaction is already open, which for an owned context is not yet the
            // case at this point.
            var sql = string.Format("SELECT TOP 1 RedWord,FinanceReview FROM {0} with(rowlock,updlock) WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType", BillTypeOfTable.GetIndexTable(RedWordBillType));
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            var val = _dbContext.QueryFirstOrDefault(sql,
              sqlParams
              , _dbContext.Transaction
              );
            // Tested first because the next two checks read fields of val. RedWord 1 means already
            // reversed; FinanceReview 1 means already audited.
            BillHandleResultException.ThrowError(val == null, "当前单据不存在，不允许进行单据红冲，请确认！");
            BillHandleResultException.ThrowError(Convert.ToInt32(val.RedWord) == 1, "单据已经红冲，不允许再次操作！");
            BillHandleResultException.ThrowError(Convert.ToInt32(val.FinanceReview) == 1, "当前单据已被财务审核，不允许进行单据红冲，请确认！");


        }
        protected virtual void RedWordValidationIfYearBill()
        {
            var retCount = 0;
            // Looks in the V_BillIndexTable view for the blue bill flagged IfYearBill=1; a hit
            // returns 1 and blocks the reversal.
            var sql = "SELECT TOP 1 1 FROM V_BillIndexTable WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType AND IfYearBill=1";
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            retCount = _dbContext.ExecuteSingle<int>(sql, sqlParams, _dbContext.Transaction);
            BillHandleResultException.ThrowError(retCount == 1, "年结存保留的单据不允许进行红冲操作！");
        }
        /// <summary>
        /// 验证单据是否已经被财务审核
        /// </summary>
        protected virtual void RedWordValidationFinanceReview()
        {
            var retCount = 0;
            // Reads the FinanceReview value itself as an int; a value of 1 means the bill has been
            // financially audited and blocks the reversal.
            var sql = string.Format("SELECT TOP 1 FinanceReview FROM {0} with(rowlock,updlock) WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType", BillTypeOfTable.GetIndexTable(RedWordBillType));
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            retCount = _dbContext.ExecuteSingle<int>(sql, sqlParams, _dbContext.Transaction);
            BillHandleResultException.ThrowError(retCount == 1, "当前单据已被财务审核，不允许进行单据红冲，请确认！");
        }
        /// <summary>
        /// 验证单据是否已经月结
        /// </summary>
        protected virtual void RedWordValidationMonthProc()
        {
            //指定会计月初日期 添加到月初之前的单据上，监控月结后不让红冲再添加
            var sql = string.Format("select TOP 1 1 from {0} i inner join Sys_MonthProc m on i.SID=m.SID and m.MonthNo = '本期' where i.BillDate<m.StartDate AND i.BillNumberId=@intBlueBillNumberID AND i.BillType=@intBillType", BillTypeOfTable.GetIndexTable(RedWordBillType));
            // The query joins the bill's SID to the Sys_MonthProc row whose MonthNo equals the
            // fixed literal and matches when BillDate is earlier than that row's StartDate.
            // Example: StartDate is the first of the month and the bill is dated the day before,
            // so it returns 1 and the reversal is refused.
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            var retCount = _dbContext.ExecuteSingle<int>(sql
                , sqlParams
                , _dbContext.Transaction);
            BillHandleResultException.ThrowError(retCount == 1, "您要红冲的单据是已经月结存的单据！");
        }
        protected virtual void RedWordValidationFrozeDate()
        {
            //指定会计月初日期 添加到月初之前的单据上，监控月结后不让红冲再添加
            var sql = string.Format("select TOP 1 1 from {0} i inner join Sys_FrozenBusiness m on i.SID=m.SID where i.BillDate<m.StartDate AND i.BillNumberId=@intBlueBillNumberID AND i.BillType=@intBillType", BillTypeOfTable.GetIndexTable(RedWordBillType));
            // The same test against Sys_FrozenBusiness, but with no period filter: any
            // frozen-business row for the bill's SID whose StartDate is later than BillDate blocks
            // the reversal.
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            var retCount = _dbContext.ExecuteSingle<int>(sql
                , sqlParams
                , _dbContext.Transaction);
            BillHandleResultException.ThrowError(retCount == 1, "业务日期冻结后，已过账单据录入单日期小于业务日期冻结时间不能被红冲！");
        }
        /// <summary>
        /// 红冲时候检查发票关联
        /// </summary>
        protected virtual void RedWordValidationInvoice()
        {
            // Holds the error message; it stays empty when no invoice is linked.
            var relStr = string.Empty;            

            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            // The query finds invoices linked to the blue bill either at header level
            // (Bill_InvoiceBill by FromBillNumberID and FromBillType) or at line level
            // (Bill_Invoice_PType, also matching FromBillID to a detail ID). UNION merges the two
            // id sets, and TOP 1 picks one invoice's BillCode for the message.
            var sql = new StringBuilder();
            sql.Append("       SELECT TOP 1 a.BillCode ");
            sql.AppendLine("       FROM Bill_InvoiceIndex a ");
            sql.AppendLine("       INNER  JOIN ");
            sql.AppendLine("       (");
            sql.AppendLine("           SELECT a.BillNumberID");
            sql.AppendLine("           FROM Bill_InvoiceBill a ");
            sql.AppendLine("           INNER JOIN " + BillTypeOfTable.GetIndexTable(RedWordBillType) + "  b  ");
            sql.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType ");
            sql.AppendLine("           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
            sql.AppendLine("           UNION ");
            sql.AppendLine("           SELECT a.BillNumberID ");
            sql.AppendLine("           FROM Bill_Invoice_PType a ");
            sql.AppendLine("           INNER JOIN " + BillTypeOfTable.GetDetailTable(RedWordBillType) + " b ");
            sql.AppendLine("           ON a.FromBillNumberID = b.BillNumberId AND a.FromBillType = b.BillType AND a.FromBillID = b.ID ");
            sql.AppendLine("           WHERE b.BillNumberId  = @intBillNumberID AND b.BillType =  @intBillType");
            sql.AppendLine("       ) b");
            sql.AppendLine("       ON a.BillNumberID = b.BillNumberID ");            
            try
            {
                // A null row means no linked invoice; otherwise billcode, read with an
                // empty-string default, is embedded in the message.
                var entity = _dbContext.SelectFirstRow(sql.ToString(), sqlParams, _dbContext.Transaction);
                if (entity != null)
                {                                      
                    relStr = "该单据关联了发票" + entity.GetValue<string>("billcode","") + "，请先删除发票后再红冲！";
                }
                else
                {                    
                    relStr = string.Empty;
                }
            }
            catch (Exception ex)
            {                
                // Query errors are rethrown as they are, so they propagate out of validation
                // rather than becoming a business message.
                throw ex;
            }

            // Only a non-empty message raises the business error that tells the user to delete the
            // invoice first.
            if (!string.IsNullOrEmpty(relStr))
            {
                BillHandleResultException.ThrowError(true
                        , relStr);
            }
            

        }


        /// <summary>
        /// 虚方法,各单据可增加自身单据特殊的验证;
        /// 不建议重写当前方法；
        /// </summary>
        protected virtual void RedWordBillValidation()
        {

        }

        /// <summary>
        /// 更新单据索引表数据为已红冲状态
        /// </summary>
        protected virtual void HandleUpdateIndexState()
        {
            // The RedWord=0 guard makes the update conditional: if another call already reversed
            // the bill, no row changes and the zero count below aborts the reversal. WriteOff
            // records the operator's EID and WriteOffDate the server time.
            var sql = string.Format("UPDATE {0} SET RedWord=1,WriteOff=@intEID,WriteOffDate=getdate() WHERE RedWord=0 and BillNumberId=@intBlueBillNumberID AND BillType=@intBillType"
                , BillTypeOfTable.GetIndexTable(RedWordBillType));
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            sqlParams.Add("@intEID", RedWordEID);
            var val = _dbContext.Execute(sql
                , sqlParams
                , _dbContext.Transaction);

            BillHandleResultException.ThrowError(val == 0, "单据主表状态修改失败，单据已被红冲，请确认！");

        }
        /// <summary>
        /// 更新单据明细表数据为已红冲状态
        /// </summary>
        protected virtual void HandleUpdateDetailState()
        {
            var sqlConnUpdateTable = new StringBuilder();
            // Builds a batch of one or two UPDATE statements so every detail table is flagged in a
            // single Execute.
            sqlConnUpdateTable.AppendFormat("UPDATE {0} SET RedWord=1 WHERE RedWord=0 and BillNumberId=@intBlueBillNumberID AND BillType=@intBillType;"
                , BillTypeOfTable.GetDetailTable(RedWordBillType));

            // Only bill types that report a second detail table get the extra statement.
            if (!string.IsNullOrWhiteSpace(BillTypeOfTable.GetDetailTable2(RedWordBillType)))
            {
                sqlConnUpdateTable.AppendFormat("UPDATE {0} SET RedWord=1 WHERE RedWord=0 and BillNumberId=@intBlueBillNumberID AND BillType=@intBillType;"
                , BillTypeOfTable.GetDetailTable2(RedWordBillType));
            }

            var sqlConnUpdatePara = new SqlDbParameters();
            sqlConnUpdatePara.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            sqlConnUpdatePara.Add("@intBillType", RedWordBillType);

            // A zero result is treated as failure, so a bill whose detail rows are already all
            // RedWord=1 cannot be reversed.
            var val = _dbContext.Execute(sqlConnUpdateTable.ToString()
                , sqlConnUpdatePara
                , _dbContext.Transaction);

            BillHandleResultException.ThrowError(val == 0, "单据明细表状态修改失败，单据已被红冲，请确认！");
        }
        /// <summary>
        /// 内部虚方法，各单据有不同关联关系数据时可以重写当前方法
        /// </summary>
        protected virtual void HandleBillRelative()
        {

        }
        /// <summary>
        /// 内部虚方法，默认普通单据处理库存账逻辑；特殊单据重写该方法，避免执行父类方法
        /// </summary>
        protected virtual void HandleBillStockQty()
        {

        }
        /// <summary>
        /// 内部虚方法，默认普通单据处理序列号账逻辑；特殊单据重写该方法，避免执行父类方法
        /// </summary>
        protected virtual void HandleBillSerial()
        {

        }
        /// <summary>
        /// 内部处理数据插入主表和明细表数据，以及用户自定义数据插入
        /// </summary>
        protected virtual void HandleInsertBill()
        {
            // Every later step keys its rows on this value, so the override must return the id of
            // the red bill it inserted; the base version returns 0.
            RedWordRedBillnumberId = HandleInsertIndexBill();

            // Detail rows must exist before the copy steps, because the user-defined detail copy
            // and the serial copy pair blue lines with red lines by ShowOrder.
            HandleInsertDetailBill();

            HandleCopyUserDefine();

            HandleCopySerial();

            // Also adjusts VIP card balances through HandleCopyMulAccount_VIPCard after the
            // multi-account rows are saved.
            HandleCopyMulAccount();

        }
        /// <summary>
        /// 内部虚方法，默认虚方法；调到的时机在： 插入新的单据索引表数据
        /// </summary>
        protected virtual long HandleInsertIndexBill()
        {
            return 0L;
        }
        /// <summary>
        /// 内部虚方法，默认虚方法；调到的时机在： 插入新的单据明细表数据逻辑
        /// </summary>
        protected virtual void HandleInsertDetailBill()
        {

        }
        /// <summary>
        /// 内部虚方法， 默认虚方法;调到时机在：复制原单据 用户自定义字段
        /// </summary>
        protected virtual void HandleCopyUserDefine()
        {
            // The first statement copies the blue header's UD1–UD50 under the red bill id, reading
            // and writing the same user-defined index table. The second pairs each blue detail
            // line (a) and its user-defined row (au) with the red detail line (b) of the same
            // ShowOrder, then inserts under b's ids. Example: blue line ShowOrder 3 gets its
            // fields copied onto the red line with ShowOrder 3. Neither INSERT lists target
            // columns, so the target's column order must match the select.
            var sql = string.Format(@"insert into {0} 
                       select @intRedBillNumberID as BillNumberID,@intBillType as BillType,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1}  where BillNumberId=@intBlueBillNumberID AND BillType=@intBillType;

                       insert into {2} 
                       select b.BillNumberID,b.BillType,b.ID,InOrOut,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {3} a
                       inner join {4} au on a.ID =au.ID and a.BillNumberId=au.BillNumberID and a.BillType=au.BillType
                       inner join {5} b on a.ShowOrder=b.ShowOrder and a.BillType=b.BillType
                       where a.BillNumberId=@intBlueBillNumberID and a.BillType = @intBillType and b.BillNumberId=@intRedBillNumberID;"
                , BillTypeOfTable.GetUserdefineIndexTable(RedWordBillType)
                , BillTypeOfTable.GetUserdefineIndexTable(RedWordBillType)
                , BillTypeOfTable.GetUserDefineDetailTable(RedWordBillType)
                , BillTypeOfTable.GetDetailTable(RedWordBillType)
                , BillTypeOfTable.GetUserDefineDetailTable(RedWordBillType)
                , BillTypeOfTable.GetDetailTable(RedWordBillType));
            // Parameters are passed as an anonymous object whose property names match the @-names
            // in the SQL.
            _dbContext.Execute(sql
                , new
                {
                    intBlueBillNumberID = RedWordBlueBillnumberId,
                    intBillType = RedWordBillType,
                    intRedBillNumberID = RedWordRedBillnumberId
                }
                , _dbContext.Transaction);
        }
        /// <summary>
        /// 内部虚方法，调到的时机在： 复制单据序列号
        /// </summary>
        protected virtual void HandleCopySerial()
        {
            // Bill types without a serial table have nothing to copy.
            if (string.IsNullOrWhiteSpace(BillTypeOfTable.GetSerialDetailTable(RedWordBillType)))
                return;
            // Each blue serial row is joined to its blue detail line by BillDetailID, and then to
            // the red detail line with the same ShowOrder, so the serial is re-attached to the red
            // line at the same position with that line's ID.
            var sql = string.Format(@"INSERT INTO {0}(
				BillNumberID ,
				BillDetailID ,
				Serial ,
				ShowOrder,
				Remarks1,
				Remarks2
				)
				SELECT
					@intRedBillNumberID BillNumberID,
					u.ID ,
					Serial ,
					s.ShowOrder,
					s.Remarks1,
					s.Remarks2
				FROM {1} s
				INNER JOIN {2} t
				ON s.BillNumberID=t.BillNumberID
				AND s.BillDetailID=t.ID
				INNER JOIN {3} u
				ON u.BillNumberID=@intRedBillNumberID
				AND t.ShowOrder=u.ShowOrder
				WHERE s.BillNumberID=@intBlueBillNumberID", BillTypeOfTable.GetSerialDetailTable(RedWordBillType)
                , BillTypeOfTable.GetSerialDetailTable(RedWordBillType)
                , BillTypeOfTable.GetDetailTable(RedWordBillType)
                , BillTypeOfTable.GetDetailTable(RedWordBillType)
                );
            _dbContext.Execute(sql
                , new
                {
                    intBlueBillNumberID = RedWordBlueBillnumberId,
                    intRedBillNumberID = RedWordRedBillnumberId
                }
                , _dbContext.Transaction);
        }
        /// <summary>
        /// 内部虚方法，多账户数据拷贝处理逻辑
        /// </summary>
        protected virtual void HandleCopyMulAccount()
        {
            // Reads every Bill_MulAccount row of the blue bill, filtered by bill number only.
            var sql = "SELECT * FROM Bill_MulAccount WHERE BillNumberId=@intBlueBillNumberID";
            var multAccount = _dbContext.Query<ATypeDetailEntity>
            (sql
                , new { intBlueBillNumberID = RedWordBlueBillnumberId }
                , _dbContext.Transaction
                , true);
            // Only a null result skips the copy; an empty list is still passed to SaveMultAtype.
            if (multAccount == null)
                return;
            var multEntity = new MultipleAccountManager(_logger);
            // The entity is built over this same context, and its rows are saved under the red
            // bill id and the current bill type.
            multEntity.SaveMultAtype(new MultipleAccountEntity(_dbContext)
            {
                BillNumberID = RedWordRedBillnumberId,
                BillType = RedWordBillType,
                atypeInfo = multAccount.ToList()
            });
            // Must follow the save, because the VIP update reads the red bill's Bill_MulAccount
            // rows.
            HandleCopyMulAccount_VIPCard();
        }
        /// <summary>
        /// 红冲的时候处理VIP卡
        /// </summary>
        protected virtual void HandleCopyMulAccount_VIPCard()
        {
            // The first UPDATE adds each matching TotalInMoney to Bas_VipCard.BalanceChargeMoney
            // for the red bill's multi-account rows with a VIP id above 0 and the account item of
            // the fixed UserCode. The second does the same for the Bas_VipCard_Stype row of the
            // red bill's SID and subtracts the amount from both expense totals. Example:
            // TotalInMoney 50 raises the balance by 50 and lowers each expense figure by 50.
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@intRedBillNumberID", RedWordRedBillnumberId);
            sqlParams.Add("@intBillType", RedWordBillType);
            // The second statement joins the red bill's index row, so that row must already exist
            // from HandleInsertIndexBill.
            var sql = string.Format(@"UPDATE	v
						SET	v.BalanceChargeMoney = v.BalanceChargeMoney + m.TotalInMoney
                        from dbo.Bas_VipCard v
                        inner join Bill_MulAccount m on v.ID=m.VipID
                        WHERE m.BillNumberId = @intRedBillNumberID  AND m.BillType=@intBillType AND m.AID=(SELECT AID FROM dbo.Ac_Items WHERE UserCode='2181') AND m.VipID>0;

                        UPDATE	v
						SET	v.BalanceChargeMoney = v.BalanceChargeMoney + m.TotalInMoney,
						v.ExpenseChargeMoney=v.ExpenseChargeMoney-m.TotalInMoney,
						v.YearExpenseChargeMoney=v.YearExpenseChargeMoney-m.TotalInMoney
                        from dbo.Bas_VipCard_Stype v
                        inner join Bill_MulAccount m on v.VipID=m.VipID
                        inner join {0} i on m.Billnumberid=i.BillnumberId and m.BillType=i.BillType and v.SID=i.SID
                        WHERE m.BillNumberId = @intRedBillNumberID  AND m.BillType=@intBillType AND m.AID=(SELECT AID FROM dbo.Ac_Items WHERE UserCode='2181') AND m.VipID>0;",
             BillTypeOfTable.GetIndexTable(this.RedWordBillType));

            _dbContext.Execute(sql
                , sqlParams
                , _dbContext.Transaction);
        }
        /// <summary>
        /// 内部虚方法，默认虚方法；调到的时机在：插入 单据红冲时候的 关联关系表Main_RedWordBill数据
        /// </summary>
        protected virtual void HandleRedWordRelation()
        {
            // Records the blue-to-red link with the bill type; it runs after HandleInsertBill so
            // the red id is set.
            var sql = "INSERT INTO DBO.Main_RedWordBill(BlueBillNumberID,RedBillNumberID,BillType) VALUES (@intBlueBillNumberID,@intRedBillNumberID,@intBillType)";
            _dbContext.Execute(
                 sql
                , new
                {
                    intBlueBillNumberID = RedWordBlueBillnumberId,
                    intRedBillNumberID = RedWordRedBillnumberId,
                    intBillType = RedWordBillType
                }
                , _dbContext.Transaction);
        }

        /// <summary>
        /// Empty hook, called last inside the transaction.
        /// </summary>
        protected virtual void HandleRedWordCustom()
        {

        }

        /// <summary>
        /// Empty hook, called only after a successful commit of an owned context.
        /// </summary>
        protected virtual void HandleCommitAfter()
        {

        }
        /// <summary>
        /// 红冲后处理该单据的库存账，默认处理亏奖系统保存过程中存在的单据
        /// </summary>
        protected virtual void HandleRedWordInOutStockTable()
        {
            // One parameter set is shared by every query and procedure below; @intReturn and
            // @strMsg are output parameters that each procedure call overwrites. The costing
            // setting from UserConfigSetting is passed as @@intCosting.
            var spParams = new SqlDbParameters();
            spParams.Add("@intRedBillNumberID", RedWordRedBillnumberId);
            spParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            spParams.Add("@intBillType", RedWordBillType);
            spParams.Add("@intEID", RedWordEID);
            spParams.Add("@@intCosting", UserConfigSetting.Costing);
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            // Checks all four in/out stock tables for the blue bill; if none has a row, the whole
            // stock reversal, including GP_RedWord_GoodsStocks, is skipped.
            var sql = @"SELECT BillNumberID
	                    FROM dbo.Main_InOutStockTable
	                    WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType
	                    UNION ALL
	                    SELECT BillNumberID
	                    FROM dbo.Main_InOutStockTable_Allot
	                    WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType
	                    UNION ALL
	                    SELECT BillNumberID
	                    FROM dbo.Main_InOutStockTable_WorkShop
	                    WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType
	                    UNION ALL
	                    SELECT BillNumberID
	                    FROM dbo.Main_InOutStockTable_Subcontract
	                    WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType";
            var result = this._dbContext.Query<long>(
                          sql
                          , spParams
                          , _dbContext.Transaction);
            if (!result.Any())
                return;
            // Runs the general stock-reversal procedure with the full parameter set.
            _dbContext.Execute("GP_RedWord_InoutStockTable"
                   , spParams
                   , _dbContext.Transaction
                   , null
                   , CommandType.StoredProcedure);

            // Raises only when the return code is non-zero and a message is set; a non-zero code
            // with an empty message lets processing continue. The same rule applies after each
            // procedure below.
            BillHandleResultException.ThrowError(
                spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
                , spParams.Get<string>("@strMsg"));
            sql = @"SELECT BillNumberID
			        FROM dbo.Main_InOutStockTable_WorkShop
			        WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType";
            // ExecuteSingle reads the first BillNumberID returned rather than a row count, so the
            // branch runs when a workshop row exists whose id is positive.
            var workShopCount = _dbContext.ExecuteSingle<int>(
                sql
                , spParams
                , _dbContext.Transaction);
            if (workShopCount > 0)
            {
                // The workshop row is flagged RedWord=1 before its own reversal procedure is
                // called.
                sql = @"UPDATE dbo.Main_InOutStockTable_WorkShop
			            SET RedWord=1
			            WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType";
                _dbContext.Execute(
                  sql
                  , spParams
                  , _dbContext.Transaction);
                _dbContext.Execute("GP_RedWord_InoutStockTable_WorkShop"
                       , spParams
                       , _dbContext.Transaction
                       , null
                       , CommandType.StoredProcedure);
                BillHandleResultException.ThrowError(
                    spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
                    , spParams.Get<string>("@strMsg"));
            }
            sql = @"SELECT BillNumberID
			        FROM dbo.Main_InOutStockTable_Subcontract
			        WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType";
            // Same pattern as the workshop branch: the value read is the subcontract row's
            // BillNumberID.
            var subcontractCount = _dbContext.ExecuteSingle<int>(
                sql
                , spParams
                , _dbContext.Transaction);
            if (subcontractCount > 0)
            {
                // Flags the subcontract row before the subcontract reversal procedure runs.
                sql = @"UPDATE dbo.Main_InOutStockTable_Subcontract
			            SET RedWord=1
			            WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType";
                _dbContext.Execute(
                  sql
                  , spParams
                  , _dbContext.Transaction);
                _dbContext.Execute("GP_RedWord_InoutStockTable_Subcontract"
                       , spParams
                       , _dbContext.Transaction
                       , null
                       , CommandType.StoredProcedure);
                BillHandleResultException.ThrowError(
                    spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
                    , spParams.Get<string>("@strMsg"));
            }
            // The goods-stock procedure runs last, after any workshop and subcontract reversals,
            // whenever the blue bill had stock rows.
            _dbContext.Execute("GP_RedWord_GoodsStocks"
                       , spParams
                       , _dbContext.Transaction
                       , null
                       , CommandType.StoredProcedure);

            BillHandleResultException.ThrowError(
               spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
               , spParams.Get<string>("@strMsg"));

        }
        /// <summary>
        /// 红冲后，ListTable的生成逻辑
        /// </summary>
        protected virtual void HandleRedWordListTable()
        {
            // The procedure receives both ids; here the red id is passed as
            // @intRedWordBillNumberID.
            var spParams = new SqlDbParameters();
            spParams.Add("@intRedWordBillNumberID", RedWordRedBillnumberId);
            spParams.Add("@intBlueBillNumberID", RedWordBlueBillnumberId);
            spParams.Add("@intBillType", RedWordBillType);
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            // Its output code and message follow the same both-must-be-set error rule as the stock
            // procedures.
            _dbContext.Execute("Gp_RedWord_ListTable"
                , spParams
                , _dbContext.Transaction
                , null
                , CommandType.StoredProcedure);

            BillHandleResultException.ThrowError(
                spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
                , spParams.Get<string>("@strMsg"));

        }
        /// <summary>
        /// 红冲后处理该单据会计账和往来账数据
        /// </summary>
        protected virtual void HandleRedWordAtype()
        {
            // Reads the blue bill's date, SID, CID and BID; the procedure receives them together
            // with the red bill's id, so the red bill's entries reuse the blue header's values.
            var sql = string.Format("select BillDate,SID,CID,BID " +
                            "from {0} " +
                            "WHERE BillNumberId=@intBlueBillNumberID AND BillType=@intBillType"

                , BillTypeOfTable.GetIndexTable(RedWordBillType));
            // The row exists at this point, since validation confirmed it and the index-state
            // update matched it.
            var result = _dbContext.QueryFirstOrDefault(sql,
                new { intBlueBillNumberID = RedWordBlueBillnumberId, intBillType = RedWordBillType }
                , _dbContext.Transaction);

            var spParams = new SqlDbParameters();
            spParams.Add("@intBillNumberID", RedWordRedBillnumberId);
            spParams.Add("@intBillType", RedWordBillType);
            spParams.Add("@datBillDate", result.BillDate);
            spParams.Add("@intBID", result.BID);
            spParams.Add("@intSID", result.SID);
            spParams.Add("@intCID", result.CID);
            // A fixed RedWord value of 2 is passed to the procedure.
            spParams.Add("@intRedWord", 2);

            spParams.Add("@intChargeOffBID", 0);//相应往来账ID
            spParams.Add("@intChargeOffType", 0);//相应往来账冲销标识：0不需要冲销1往来红冲蓝2往来蓝冲红
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);


            // Both output parameters are read after the call under the same raise rule.
            _dbContext.Execute("GP_RedWord_AuditingATypeBalanceCheck"
                   , spParams
                   , _dbContext.Transaction
                   , null
                   , CommandType.StoredProcedure);

            BillHandleResultException.ThrowError(
               spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
               , spParams.Get<string>("@strMsg"));
        }
        /// <summary>
        /// 处理会计账余额回写逻辑
        /// </summary>
        protected virtual void HandleRedWordWriteBackAtype()
        {
            // Keyed only on the red bill id and bill type; runs after HandleRedWordAtype has
            // produced the red bill's accounting entries.
            var spParams = new SqlDbParameters();
            spParams.Add("@intRedWordBillNumberID", RedWordRedBillnumberId);
            spParams.Add("@intBillType", RedWordBillType);
            spParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            spParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            _dbContext.Execute("Gp_RedWord_BAndAtype_Total"
                , spParams
                , _dbContext.Transaction
                , null
                , CommandType.StoredProcedure);
            // A non-zero return code with a message aborts the reversal, and an owned transaction
            // is then rolled back by RedWordCore.
            BillHandleResultException.ThrowError(
                spParams.Get<int>("@intReturn") != 0 && !string.IsNullOrEmpty(spParams.Get<string>("@strMsg"))
                , spParams.Get<string>("@strMsg"));


        }


    }
}
