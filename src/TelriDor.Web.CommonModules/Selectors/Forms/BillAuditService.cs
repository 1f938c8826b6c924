/*
 * Audits and reverse-audits bills for the web layer, then runs the database follow-ups that an
 * audit result triggers. AuditBill sends the audit to IBillAuditingActionManager. On a passed or
 * end-passed result it runs the handler registered under the bill type's enum name. For buy orders
 * it then calls BuyOrSaleCreateOrder, which generates and may auto-post a payment bill.
 * ReverseAuditing runs the reverse-audit procedures inside one transaction. Most methods open
 * their own context from IDbContextFactory, take the operator from SessionManager.EID, and share
 * only the logger and the audit message sender.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Holds no per-call state. The logger is resolved when the instance is created, and the single
    /// AuditingMessage is reused by every ReverseAuditing call.
    /// </summary>
    public class BillAuditService
    {
        /// <summary>
        /// Settable so callers can swap the container-resolved logger. Its Error(exception)
        /// overload returns an id that BuyOrSaleCreateOrder shows to the user.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        /// <summary>
        /// Used only by ReverseAuditing, after its commit, to send the reverse-audit task message.
        /// </summary>
        private AuditingMessage auditintMessage = new AuditingMessage();

        #region 展示部分

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <returns></returns>
        public BillHandleResult AuditBill(CommonModules.PageParam.Selectors.BillAuditPageParam BillAuditPageParamInput)
        {
            // Stays as constructed unless the bill is a buy order, so the message branches below
            // see whatever BuyOrSaleCreateOrder returned or an untouched result.
            BillHandleResult mRet = new BillHandleResult();
            string AuditEvent = string.Empty;//单据审核事件添加返回信息
            // Format template whose {0} takes the generated bill text. For example, a Message of
            // 付款单 followed by a code becomes a new line, then 订金生成关联单据:, then that text.
            string mRetMessage = "\n订金生成关联单据:{0}";

            // Builds the audit request from the page parameters, with the operator taken from the
            // session rather than the input.
            var billAuditingActionManager = IocInstance.Resolve<IBillAuditingActionManager>();
            AuditingWayResultData mParamResult = new AuditingWayResultData();
            AuditingWayParams mParam = new AuditingWayParams();
            mParam.OperatorID = SessionManager.EID;
            mParam.BillNumberID = BillAuditPageParamInput.BillNumberId;
            mParam.BillType = (BillType)BillAuditPageParamInput.BillType;
            mParam.AuditStatus = BillAuditPageParamInput.AuditStatus;
            mParam.AuditExplain = BillAuditPageParamInput.AuditExplain;
            mParam.HandleType = 1; //1.审核
            mParamResult = billAuditingActionManager.Execute(mParam);
            // Any Code other than the exact string SUCCESS is handed to
            // BillHandleResultException.ThrowError together with the manager's Msg text.
            if (mParamResult.Code != "SUCCESS")
            {
                BillHandleResultException.ThrowError(true, mParamResult.Msg);
            }
            #region 业务级单据审核回调...
            // Business callbacks run only when this audit passed the bill or finished its last
            // node. Other IfAudit results skip straight to order generation.
            if (mParamResult.IfAudit == IfAuditStatus.AuditedPass || mParamResult.IfAudit == IfAuditStatus.EndPassed)
            {
                IBillAuditDataHandler BillAuditDataHanler = null;
                // Handlers are keyed by the BillType enum name. A type with no registration makes
                // Resolve throw, and the empty catch turns that into "no handler", so the step is
                // skipped.
                try
                {
                    BillAuditDataHanler = IocInstance.Resolve<IBillAuditDataHandler>(((BillType)BillAuditPageParamInput.BillType).ToString());//审核事件
                }
                catch
                {

                }
                if (BillAuditDataHanler != null)
                {
                    // The handler gets a fresh context with no transaction begun here. Its result
                    // Message becomes the first part of the text returned to the page.
                    using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        AuditEvent = BillAuditDataHanler.ExecuteAuditDataHandle(BillAuditPageParamInput.BillNumberId, (BillType)BillAuditPageParamInput.BillType, dbContext).Message;
                    }
                }

            }
            #endregion

            #region 单据审核生单回写自动生单

            //采购订单自动生成付款单流程
            if (BillAuditPageParamInput.BillType == Convert.ToInt32(BillType.BUYORDER_VCHTYPE))
            {
                // Only buy orders reach automatic bill creation from here, although
                // BuyOrSaleCreateOrder also accepts sales and bundle sales orders.
                mRet = BuyOrSaleCreateOrder(BillAuditPageParamInput.BillNumberId, BillAuditPageParamInput.BillType);
            }
            // When generation succeeded with a message, that message fills the template. For
            // example, a Message of X gives a new line, then 订金生成关联单据:X.
            if (mRet.Type == MsgType.WithOk && !string.IsNullOrEmpty(mRet.Message)) //生成单据成功
            {
                mRetMessage = String.Format(mRetMessage, mRet.Message);
            }
            else if (mRet.Type == MsgType.WithError && !string.IsNullOrEmpty(mRet.Message)) //生成单据失败
            {
                // Failure messages from BuyOrSaleCreateOrder already start with a line break, so
                // they replace the template instead of filling it.
                mRetMessage = mRet.Message;
            }
            else if (string.IsNullOrEmpty(mRet.Message))
            {
                // Covers every result with a null or empty Message, whatever its Type. This
                // includes the early returns of BuyOrSaleCreateOrder, so no generation text is
                // added.
                mRetMessage = "";
            }
            #endregion

            // Once the audit itself succeeded, the result is always WithOk. A failed generation or
            // posting shows only in the appended Message.
            return new BillHandleResult()
            {
                BillNumberid = BillAuditPageParamInput.BillNumberId,
                Type = MsgType.WithOk,
                Message = AuditEvent + mRetMessage
            };
        }
        /// <summary>
        /// Returns null when the setting is off, the order is not in audit status 1 or 4, or a
        /// generated order already exists. Otherwise it returns the bill code output by
        /// GP_SaleOrderToBuyOrderCreate. The commit happens only when the returned id is positive.
        /// </summary>
        public string SaleOrderToBuyCreateOrder(long billNumberId)
        {
            string jsBillCode = "";
            int intReturnID = 0;
            // The whole feature is governed by this user setting; nothing is read or written when
            // it is off.
            if (!UserConfigSetting.BuyOrderGenerateOnSaleOrder)
                return null;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // A transaction is begun only if the new context does not already report one,
                    // and the later Commit and Rollback calls are guarded the same way.
                    if (!dbContext.HasBeginTransaction())
                    {
                        dbContext.BeginTransaction();
                    }
                    //当前订单不是已审核状态                
                    string sqlCheckIfAudit = "SELECT BillNumberID,ifaudit FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID  AND ifaudit in (1,4)";
                    SqlDbParameters pp = new SqlDbParameters();
                    pp.Add("@BillNumberID", billNumberId);
                    var dr = CustomDapperExtensions.SelectFirstRow(dbContext, sqlCheckIfAudit, pp, dbContext.Transaction);
                    if (dr == null)
                    {
                        // This early return happens after the transaction was begun, with no
                        // commit or rollback called here.
                        return null;
                    }
                    //销售订单生单采购订单已存在将不在生成
                    if (ExistsGenerateBuyOrderBill(billNumberId) != null) return null;

                    SqlDbParameters parameters = new SqlDbParameters();

                    parameters.Add("@IntBillNumberID", billNumberId);
                    // Both values are output parameters; the values passed in are placeholders the
                    // procedure overwrites.
                    parameters.Add("@intReturnID", intReturnID, DbType.Int32, System.Data.ParameterDirection.Output);
                    parameters.Add("@strReturnBillCode", "", DbType.String, System.Data.ParameterDirection.Output);
                    parameters.Add("@OperatorID", SessionManager.EID);

                    dbContext.Execute("GP_SaleOrderToBuyOrderCreate", parameters, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);

                    // Outputs are read back by name without the @ prefix, and only after Execute
                    // has returned.
                    jsBillCode = parameters.Get<string>("strReturnBillCode");
                    intReturnID = parameters.Get<int>("intReturnID");
                    // A positive output id is the new order's BillNumberID. Available stock is
                    // adjusted on the same transaction before the single commit, so both changes
                    // succeed or fail together.
                    if (intReturnID > 0)
                    {
                        //处理可用库存量
                        BillDealOrderQTY(intReturnID, dbContext);
                        if (dbContext.HasBeginTransaction())
                            dbContext.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. After the rollback, the bare throw
                    // passes the original exception and stack on to the caller.
                    this.Logger.Error(ex.Message);
                    if (dbContext.HasBeginTransaction())
                        dbContext.Rollback();
                    throw;
                }

            }
            return jsBillCode;
        }
        /// <summary>
        /// 询报价单回写数据以及询价采购请购单数据回写
        /// 询报价单以零件为单位回写，请购单根据询报价单的零件回写
        /// 订单采用按请购单回写询报价单单一回写方式
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BillHandleResult OrderBillRequestOrPriceWriteData(Int64 billnumberid, int billtype)
        {
            // Starts as success. Only an exception from the SQL batch flips it to WithError, and
            // that failure is returned, not thrown.
            BillHandleResult mRet = new BillHandleResult();
            mRet.Type = MsgType.WithOk;
            // Runs on its own context with no explicit transaction, so the statements in the batch
            // are not wrapped together by this code.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var sql = "";
                    SqlDbParameters parameters = new SqlDbParameters();
                    // Sales-order branch, three statements. It adds this order's rounded Qty and
                    // FloatQty, grouped by source line, to each quote line it came from and sets
                    // IsDone. It marks done any ARType 1 quote lines that share PID, ItemID, MUID,
                    // dates and bill with a referenced line, when more than one such line exists.
                    // It rolls IsDone up to the quote header.
                    if (billtype == (int)TelriDor.Web.Models.BillType.SALEORDER_VCHTYPE)
                    {
                        #region 询报价单单位走订单请购时间回写询报价信息
                        //询报价单回写                        
                        //更新询报价的订单数量
                        sql = "update dbo.Bill_PriceResponseBill set IsDone=1,OrderQty=Bill_PriceResponseBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_PriceResponseBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty)\r\n" +
                              "                                           from (select FromBillNumberID,FromBillType,FromBillID,Sum(Qty) Qty,Sum(FloatQty) FloatQty from dbo.Bill_OrderBill where BillNumberID=@billnumberId and BillType=@billType Group By FromBillNumberID,FromBillType,FromBillID) a\r\n" +
                              "                                           where a.FromBillNumberID=Bill_PriceResponseBill.BillNumberID and a.FromBillType=Bill_PriceResponseBill.BillType and a.FromBillID=Bill_PriceResponseBill.Id;\r\n\r\n" +
                              "                                    update dbo.Bill_PriceResponseBill set IsDone=1 from (\r\n" +
                              "                                    select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a\r\n" +
                              "                                    inner join (select a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType from dbo.Bill_PriceResponseBill a\r\n" +
                              "                                    inner join dbo.Bill_OrderBill b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType and a.Id=b.FromBillID\r\n" +
                              "                                    where b.BillNumberID=@billnumberId and b.BillType=@billType Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType\r\n" +
                              "                                    ) b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.PID=b.PID and a.ItemID=b.ItemID and isnull(a.StartDate,'')=isnull(b.StartDate,'') and isnull(a.EndDate,'')=isnull(b.EndDate,'') and a.MUID=b.MUID\r\n" +
                              "                                    where a.ARType=1\r\n" +
                              "                                    Group by a.PID,a.ItemID,a.MUID,a.StartDate,a.EndDate,a.BillNumberID,a.BillType Having Count(*)>1) a where \r\n" +
                              "                                    a.BillNumberID=Bill_PriceResponseBill.BillNumberID and \r\n " +
                              "                                    a.BillType=Bill_PriceResponseBill.BillType and \r\n " +
                              "                                    a.PID=Bill_PriceResponseBill.PID and \r\n" +
                              "                                    a.ItemID=Bill_PriceResponseBill.ItemID and\r\n" +
                              "                                    isnull(a.StartDate,'')=isnull(Bill_PriceResponseBill.StartDate,'') and\r\n " +
                              "                                    isnull(a.EndDate,'')=isnull(Bill_PriceResponseBill.EndDate,'') and\r\n " +
                              "                                    a.MUID=Bill_PriceResponseBill.MUID;\r\n\r\n" +
                              "" +
                              "                                    update A set A.IsDone=b.IsDone\r\n " +
                              "                                    from dbo.Bill_AskResponsePriceIndex A\r\n " +
                              "                                    inner join (select b.FromBillNumberID,b.FromBillType,case when count(*)=sum(a.IsDone) then 1 when sum(a.IsDone)=0 then 0 else 2 end IsDone from Bill_PriceResponseBill a\r\n " +
                              "                                    inner join (select FromBillNumberID,FromBillType from Bill_OrderBill \r\n " +
                              "                                    where BillNumberID=@billnumberId and BillType=@billType and FromBillType=184 Group by FromBillNumberID,FromBillType) b on a.BillNumberID=b.FromBillNumberID and a.BillType=b.FromBillType\r\n " +
                              "                                    Group by b.FromBillNumberID,b.FromBillType) b on A.BillNumberID=b.FromBillNumberID and A.BillType=b.FromBillType;";
                        #endregion
                    }
                    else if (billtype == (int)TelriDor.Web.Models.BillType.BUYORDER_VCHTYPE)
                    {
                        #region 请购单走请购是否订货及订单状态回写询报价信息
                        //请购单走询价单合并询报价是否订货及订单状态回写询报价信息
                        sql = "update dbo.Bill_BuyRequestBill set IsOrder=case when Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty)>=Bill_BuyRequestBill.Qty then 1 else 2 end,PlanState=case when Bill_BuyRequestBill.PlanState=8 then 8 else 9 end,OrderQty=Bill_BuyRequestBill.OrderQty+dbo.F_RoundQty(a.Qty),OrderFloatQty=Bill_BuyRequestBill.OrderFloatQty+dbo.F_RoundQty(a.FloatQty),OrderTotal=Bill_BuyRequestBill.OrderTotal+dbo.F_RoundTotal(a.Total),OrderDiscountTotal=Bill_BuyRequestBill.OrderDiscountTotal+dbo.F_RoundTotal(a.DiscountTotal),OrderTaxTotal=Bill_BuyRequestBill.OrderTaxTotal+dbo.F_RoundTotal(a.TaxTotal)\r\n" +
                              "                                from (select b.FromBillNumberID,b.FromBillID,b.FromBillType,Sum(a.Qty) Qty,Sum(a.FloatQty) FloatQty,Sum(a.Total) Total,Sum(a.DiscountTotal) DiscountTotal,Sum(a.TaxTotal) TaxTotal from dbo.Bill_OrderBill a\r\n" +
                              "                                inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType\r\n" +
                              "                                where a.BillNumberID=@billnumberId and a.BillType=@billType\r\n" +
                              "                                Group by b.FromBillNumberID,b.FromBillID,b.FromBillType) a\r\n" +
                              "                                where a.FromBillNumberID=Bill_BuyRequestBill.BillNumberID and a.FromBillType=Bill_BuyRequestBill.BillType and a.FromBillID=Bill_BuyRequestBill.Id;\r\n\r\n" +
                              "                                update dbo.Bill_RequestIndex set Bill_RequestIndex.IsOrder=a.IsOrder\r\n" +
                              "                                from (select a.billnumberid,a.billtype,case when (select count(*) from Bill_BuyRequestBill where billnumberId=a.billnumberid and billtype=a.billtype)=sum(Case When IsOrder=1 Then 1 Else 0 End) then 1 when sum(IsOrder)=0 then 0 else 2 end IsOrder from dbo.Bill_BuyRequestBill a\r\n" +
                              "                                inner join (select b.FromBillNumberID,b.FromBillType,b.FromBillID from dbo.Bill_OrderBill a\r\n" +
                              "                                inner join dbo.Bill_AskPriceBill b on a.FromBillNumberID=b.BillNumberID and a.FromBillID=b.Id and a.FromBillType=b.BillType\r\n" +
                              "                                where a.billnumberid=@BillNumberId and a.billtype=@BillType Group by b.FromBillNumberID,b.FromBillType,b.FromBillID) b on b.FromBillNumberID=a.billnumberid and b.FromBillType=a.billtype and b.FromBillID=a.ID and b.FromBillType = 204\r\n" +
                              "                                GROUP by a.billnumberid,a.billtype) a where a.billnumberid=Bill_RequestIndex.billnumberid and a.billtype=Bill_RequestIndex.billtype;";
                        #endregion
                    }
                    // Both branches share these two parameters. Any other bill type leaves sql as
                    // the empty string set above.
                    parameters.Add("@BillNumberId", billnumberid);
                    parameters.Add("@BillType", billtype);
                    dbContext.Execute(sql, parameters);
                }
                catch (Exception ex)
                {
                    // The user sees a fixed retry message; the exception text goes only to the
                    // log.
                    mRet.Type = MsgType.WithError;
                    mRet.Message = "询报价回写数据错误！请重试！";
                    this.Logger.Error("待审核列表批量审核询报价回写数据错误！" + ex.Message);
                }
            }
            return mRet;
        }

        /// <summary>
        /// 销售订单生成采购订单时验证是否已存在生成的采购订单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public IHashObject ExistsGenerateBuyOrderBill(Int64 billnumberID)
        {
            // The join ignores bill type. Any order index with at least one line sourced from this
            // bill number matches, and the first row's BillCode and BillNumberID come back. When
            // nothing matches, SelectFirstRow's empty result is returned.
            string sqlcheck = "SELECT i.BillCode,i.BillNumberID FROM Bill_OrderBill b INNER JOIN Bill_OrderIndex i ON b.BillNumberID=i.BillNumberId  where b.FromBillNumberID=@billnumberid";
            SqlDbParameters pp = new SqlDbParameters();
            pp.Add("@billnumberid", billnumberID);
            // A separate short-lived context is used, so callers' open transactions are not seen
            // by this query.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return CustomDapperExtensions.SelectFirstRow(dbContext, sqlcheck, pp);
            }
        }
        /// <summary>
        /// Must be given the caller's context, because the procedure is enlisted in that context's
        /// current transaction and commits with it.
        /// </summary>
        private void BillDealOrderQTY(Int64 billnumberid, IDbContext dbContext)
        {
            // Does nothing unless virtual stock is enabled in the user settings.
            if (UserConfigSetting.isVirtualStock)
            {
                SqlDbParameters param1 = new SqlDbParameters();
                param1.Add("@BillNumberID", billnumberid);
                // BillType is fixed to the sales-order type and EffectFlag to +. The only caller
                // passes the id returned by GP_SaleOrderToBuyOrderCreate.
                param1.Add("@BillType", (int)BillType.SALEORDER_VCHTYPE);
                param1.Add("@EffectFlag", "+");
                dbContext.Execute("GP_Deal_OrderQTY", param1, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
        }
        #endregion

        /// <summary>
        /// 单据反审核     
        /// 若该单据为自制票单据并且是特殊审核最后一个节点则向上寻找单据模块审核数据处理类
        /// 找到则执行其结果集方法
        /// </summary>
        /// <returns></returns>
        public BillHandleResult ReverseAuditing(CommonModules.PageParam.Selectors.BillAuditPageParam BillAuditPageParamInput)
        {
            // Unlike the other methods, this one always begins a transaction. Every database step
            // up to the Commit, including the handler, shares it.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    #region 业务级单据审核回调...
                    IDbTransaction tran = dbContext.BeginTransaction();
                    //自制票
                    if (BillAuditPageParamInput.BillType == (int)BillType.自制票单)
                    {
                        SqlDbParameters ppp = new SqlDbParameters();
                        ppp.Add("@billNumberID", BillAuditPageParamInput.BillNumberId);
                        ppp.Add("@billType", BillAuditPageParamInput.BillType);
                        ppp.AddOutParams("@intReturnValue", 0, DbType.Int32);
                        ppp.AddOutParams("@strMsg", "", DbType.String);
                        //调用GP_SelfMadeTicketBill_ReturnAudit扣减相关金额
                        dbContext.Execute("GP_SelfMadeTicketBill_ReturnAudit", ppp, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
                        int intReturnValue = ppp.Get<int>("@intReturnValue");
                        string strMsg = ppp.Get<string>("@strMsg");
                        // A nonzero @intReturnValue hands @strMsg to ThrowError. A
                        // BillHandleResultException raised here lands in the first catch, which
                        // rolls back and returns ex.HandleResult instead of throwing.
                        if (intReturnValue != 0)
                        {
                            BillHandleResultException.ThrowError(true, strMsg);
                        }
                        // Same enum-name lookup as in AuditBill, with a missing registration
                        // swallowed. Here the handler runs on the open transaction and its result
                        // is ignored.
                        IBillAuditDataHandler BillAuditDataHanler = null;
                        try
                        {
                            BillAuditDataHanler = IocInstance.Resolve<IBillAuditDataHandler>(((BillType)BillAuditPageParamInput.BillType).ToString());//反审核事件 
                        }
                        catch
                        {

                        }
                        if (BillAuditDataHanler != null)
                        {
                            BillAuditDataHanler.ExecuteAuditDataHandle(BillAuditPageParamInput.BillNumberId, (BillType)BillAuditPageParamInput.BillType, dbContext);
                        }

                    }
                    #endregion

                    SqlDbParameters pp = new SqlDbParameters();
                    pp.Add("@OperatorID", SessionManager.EID);
                    pp.Add("@BillNumberId", BillAuditPageParamInput.BillNumberId);
                    pp.Add("@BillType", BillAuditPageParamInput.BillType);
                    pp.Add("@AuditExplain", BillAuditPageParamInput.AuditExplain);
                    pp.Add("@HandleType", 1);
                    // The procedure's return value decides the outcome. Codes -1 through -7 each
                    // map to a fixed user message. Any other value, including 0, goes on to
                    // commit.
                    int state = dbContext.ExecuteReturnValueProcedure("Gp_BillReverseAuditing", pp, tran, 999);
                    if (state == -1)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("审核不通过的草稿无需反审核！"));
                    }
                    if (state == -2)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("您不是审核人，不能进行反审核！"));
                    }
                    if (state == -3)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("该单据已经过账，不能进行反审核！"));
                    }
                    if (state == -4)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("订单已经被调用过，不能进行反审核！"));
                    }
                    if (state == -5)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("该单据没有提交审核，没有审核记录，无需进行反审核！"));
                    }
                    if (state == -6)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("调拨申请单已经被调用过，不能进行反审核！"));
                    }

                    if (state == -7)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("请购单已经被调用过，不能进行反审核！"));
                    }
                    // The commit happens before the task message is sent, and that message uses
                    // the same context after the commit.
                    dbContext.Commit();
                    //审核任务消息
                    AuditingMessageParams mthp = new AuditingMessageParams();
                    mthp.BillNumberID = BillAuditPageParamInput.BillNumberId;
                    mthp.BillType = BillAuditPageParamInput.BillType;
                    auditintMessage.ReverseAuditingSendMessage(dbContext, mthp);
                    return new BillHandleResult()
                    {
                        BillNumberid = BillAuditPageParamInput.BillNumberId,
                        Type = MsgType.WithOk,
                        Message = "单据反审核完成！"
                    };


                }
                catch (BillHandleResultException ex)
                {
                    // Business rejections come back as a normal result after the rollback, so the
                    // page can show the message without an exception.
                    dbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is rolled back and then propagated to the caller.
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 订单自动生成收付款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public BillHandleResult BuyOrSaleCreateOrder(Int64 billnumberid, int billtype)
        {
            BillHandleResult mRet = new BillHandleResult();
            // Starts as WithError, so every early return reports failure. Returns that have no
            // Message make AuditBill add no text.
            mRet.Type = MsgType.WithError;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    if (!dbContext.HasBeginTransaction())
                    {
                        dbContext.BeginTransaction();
                    }
                    string BillName = "";
                    int intReturnID = 0;
                    string jsBillCode = "";

                    //当前订单不是已审核状态
                    string sqlcheck = "SELECT BillNumberID,ifaudit FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID And Deposit<>0 And ifaudit in (1,4)";
                    SqlDbParameters pp = new SqlDbParameters();
                    pp.Add("@BillNumberID", billnumberid);
                    var dr = CustomDapperExtensions.SelectFirstRow(dbContext, sqlcheck, pp, dbContext.Transaction);
                    if (dr == null)
                    {
                        return mRet;
                    }
                    //如果没开启审核对应模块功能则不允许自动生成相应单据
                    if ((billtype == (int)BillType.BUYORDER_VCHTYPE && !UserConfigSetting.AllowAutoCreatBuy) || (billtype == (int)BillType.SALEORDER_VCHTYPE && !UserConfigSetting.AllowAutoCreatSale))
                    {
                        return mRet;
                    }
                    if (billtype == (int)BillType.BUYORDER_VCHTYPE)
                    {
                        // An Item setting of 0 selects the ordinary bill, and any other value
                        // selects the prepayment bill. The matching entry permission must exist,
                        // and both the name and the permission check follow that choice.
                        BillName = UserConfigSetting.AllowAutoCreatBuyItem == 0 ? "付款单" : "预付款单";
                        if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_PAY_BILL)
                        {
                            // Permission messages start with a line break because AuditBill uses
                            // them as the whole suffix after the audit text.
                            mRet.Message = "\n因没有付款单录入权限，无法自动生单";
                            return mRet;
                        }
                        else if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_PREPAY_BILL)
                        {
                            mRet.Message = "\n因没有预付款单录入权限，无法自动生单！";
                            return mRet;
                        }
                    }
                    else if (billtype == (int)BillType.SALEORDER_VCHTYPE)
                    {
                        BillName = UserConfigSetting.AllowAutoCreatSaleItem == 0 ? "收款单" : "预收款单";
                        if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_BILL)
                        {
                            mRet.Message = "\n因没有收款单录入权限，无法自动生单！";
                            return mRet;
                        }
                        else if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_PREGATHER_BILL)
                        {
                            mRet.Message = "\n因没有预收款单录入权限，无法自动生单！";
                            return mRet;
                        }
                    }
                    else if (billtype == (int)BillType.组合装销售订单)
                    {
                        // Bundle sales orders follow the sales pattern with their own Item
                        // setting, but they get no auto-posting branch below.
                        BillName = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                        if (UserConfigSetting.AllowAutoCreatCombinItem == 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_BILL)
                        {
                            mRet.Message = "\n因没有收款单录入权限，无法自动生单！";
                            return mRet;
                        }
                        else if (UserConfigSetting.AllowAutoCreatCombinItem != 0 && !TelriDor.Web.Config.LimitSetting.LIMIT_PREGATHER_BILL)
                        {
                            mRet.Message = "\n因没有预收款单录入权限，无法自动生单！";
                            return mRet;
                        }
                    }
                    // Bill types outside the three branches reach the procedure with BillName left
                    // empty.
                    SqlDbParameters parameters = new SqlDbParameters();

                    parameters.Add("@nBillID", billnumberid);
                    parameters.Add("@nBillType", billtype);
                    parameters.Add("@intReturnID", intReturnID, DbType.Int32, System.Data.ParameterDirection.Output);
                    parameters.Add("@strReturnBillCode", "", DbType.String, System.Data.ParameterDirection.Output);
                    parameters.Add("@OperatorID", SessionManager.EID);
                    // iRet is the row count reported by Execute; any positive count is taken as a
                    // created bill. intReturnID then holds the new bill's id for posting.
                    var iRet = dbContext.Execute("GP_OrderBill_CreateBill", parameters, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
                    jsBillCode = parameters.Get<string>("strReturnBillCode");
                    intReturnID = parameters.Get<int>("intReturnID");
                    if (iRet > 0)
                    {
                        // The result is marked WithOk and committed before posting. Posting
                        // failures below are only appended to Message and never undo the created
                        // bill.
                        mRet.Type = MsgType.WithOk;
                        mRet.Message = BillName + jsBillCode;
                        if (dbContext.HasBeginTransaction())
                            dbContext.Commit();
                        //执行单据过账操作
                        ICoreBillApiManager coreBillApiManager = null;
                        // A failed resolve is swallowed and leaves the manager null, which sends
                        // control to the else branch below.
                        try
                        {
                            coreBillApiManager = IocInstance.Resolve<ICoreBillApiManager>();
                        }
                        catch
                        {

                        }

                        //判断当前是哪张单据的订单状态审核通过 执行相应单据过账操作
                        if (coreBillApiManager != null)
                        {
                            if (billtype == (int)BillType.SALEORDER_VCHTYPE)
                            {
                                #region ...
                                try
                                {
                                    // Posting needs the auto-post setting and the matching pass
                                    // permission. With Item 0 and gathering-post permission the
                                    // ordinary collection bill is posted; otherwise the prepayment
                                    // bill is posted if that permission exists.
                                    if (UserConfigSetting.AllowAutoPostSale)
                                    {
                                        if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_PASS)
                                        {
                                            BillHandleResult outputdata = coreBillApiManager.AutoPostGatherBill(intReturnID);
                                            if (outputdata.Type == MsgType.WithError)
                                            {
                                                mRet.Message += string.Format("\n订单生单自动过账失败：{0}", outputdata.Message);
                                            }
                                        }
                                        else if (TelriDor.Web.Config.LimitSetting.LIMIT_PREGATHER_PASS)
                                        {
                                            BillResultOutput outputdata = coreBillApiManager.AutoPostPreBill(intReturnID);
                                            if (outputdata.Result.Type == MsgType.WithError)
                                            {
                                                mRet.Message += string.Format("\n订单生单自动过账失败：{0}", outputdata.Result.Message);
                                            }
                                        }
                                    }
                                }
                                catch (Exception eee)
                                {
                                    // Posting exceptions are logged and replaced by the returned
                                    // log id, so the user gets a reference instead of the
                                    // exception text.
                                    string msgid = this.Logger.Error(eee);
                                    mRet.Message += string.Format("\n订单生单自动过账失败,异常ID:{0}", msgid);
                                }
                                #endregion
                            }
                            else if (billtype == (int)BillType.BUYORDER_VCHTYPE)
                            {
                                #region ...
                                try
                                {
                                    // Mirrors the sales branch, using the buy settings and payment
                                    // permissions and the payment posting calls.
                                    if (UserConfigSetting.AllowAutoPostBuy)
                                    {
                                        if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && TelriDor.Web.Config.LimitSetting.LIMIT_PAY_PASS)
                                        {
                                            BillHandleResult outputdata = coreBillApiManager.AutoPostPaymentBill(intReturnID);
                                            if (outputdata.Type == MsgType.WithError)
                                            {
                                                mRet.Message += string.Format("\n订单生单自动过账失败：{0}", outputdata.Message);
                                            }
                                        }
                                        else if (TelriDor.Web.Config.LimitSetting.LIMIT_PREPAY_PASS)
                                        {
                                            BillResultOutput outputdata = coreBillApiManager.AutoPostPrePayBill(intReturnID);
                                            if (outputdata.Result.Type == MsgType.WithError)
                                            {
                                                mRet.Message += string.Format("\n订单生单自动过账失败：{0}", outputdata.Result.Message);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string msgid = this.Logger.Error(ex);
                                    mRet.Message += string.Format("\n订单生单自动过账失败,异常ID:{0}", msgid);
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            // With no posting manager, the result becomes WithError. An output id
                            // of 1 shows 生成单据失败: followed by the output code; any other id shows
                            // the bill name and code.
                            mRet.Type = MsgType.WithError;
                            if (intReturnID == 1)
                            {
                                mRet.Message = "生成单据失败:" + jsBillCode;
                            }
                            else
                            {
                                mRet.Message = BillName + jsBillCode;
                            }
                        }
                        // Rollback runs only if the context still reports an open transaction
                        // after the earlier Commit.
                        if (dbContext.HasBeginTransaction())
                            dbContext.Rollback();
                    }

                    // An output id of -999 is reported as WithOk with an empty Message, so
                    // AuditBill appends nothing. The commit runs if a transaction is still open.
                    if (intReturnID == -999)
                    {
                        mRet.Type = MsgType.WithOk;
                        mRet.Message = "";
                        if (dbContext.HasBeginTransaction())
                            dbContext.Commit();
                    }

                    // Only paths that reach this point record the bill id. Early returns leave it
                    // unset.
                    mRet.BillNumberid = billnumberid;

                }
                catch (Exception ex)
                {
                    // Failures are logged, rolled back and swallowed. The caller gets mRet with
                    // whatever Type and Message were set before the exception.
                    this.Logger.Log(LogLevel.Error, "BuyOrSaleCreateOrder错误", ex);
                    if (dbContext.HasBeginTransaction())
                        dbContext.Rollback();
                }
            }

            return mRet;
        }
    }
}
