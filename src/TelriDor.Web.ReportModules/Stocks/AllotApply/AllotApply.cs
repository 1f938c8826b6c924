/*
 * Backs the allot request query page. It is a report controller that fills the page context with
 * date defaults, a data provider and permission flags, and exposes web methods the page calls on
 * selected bills or detail rows. The batch actions (delete, stop, release stop) join the selected
 * IDs into one comma-separated string, pass it to a stored procedure, and turn the returned count
 * into a total/succeeded/failed message. The read helpers query the request index and detail
 * tables by bill number. The two conversion methods ask a procedure to generate allot bills from
 * whole requests or from single rows. Every method opens its own database context from the IoC
 * factory and disposes it before returning, so calls share no connection or transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.ReportModules.Common.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Text.RegularExpressions;
using TelriDor.Versions;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.DealMessage;


namespace TelriDor.Web.ReportModules.Stocks.AllotApply
{
    /// <summary>
    /// The generic argument supplies the page parameter type; the inherited pageParams of that type
    /// is what Initialize hands to the data provider.
    /// </summary>
    public class AllotApply : ReportBaseController<AllotApplyPageParam>
    {
        /// <summary>
        /// Resolved once per controller instance with an empty key. The catch blocks below write
        /// only the exception message through it, not the stack trace.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        /// <summary>
        /// base.Initialize runs first, so any Context keys it sets can be overwritten by the
        /// assignments below.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["startDate"] = UserConfigSetting.MothFirstDay;
            Context["endDate"] = UserConfigSetting.NowDate;
            // The grid's data provider is built from this controller's current pageParams, so it
            // sees the same parameter object the page posted.
            Context["DataSource"] = new AllotApplyDataProvider(this.pageParams);
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // From here down, each flag is read from LimitSetting once, when the page initializes.
            // The page uses them to decide which actions to offer.
            Context["isDelete"] = LimitSetting.LIMIT_ALLOTAPPLY_BILL_DELETE;
            Context["isEdit"] = LimitSetting.LIMIT_ALLOTAPPLY_BILL_MODIFY;
            Context["isStop"] = LimitSetting.LIMIT_ALLOTALLAY_BILL_STOP;
            Context["isModify"] = LimitSetting.LIMIT_ALLOWMODIFY_STOCK_QTY;
            // True if either LIMIT_ALLOT_BILL or LIMIT_PRICE_ALLOT_BILL is granted; the next two
            // keys keep each flag separately.
            Context["isBillLimit"] = LimitSetting.LIMIT_ALLOT_BILL || LimitSetting.LIMIT_PRICE_ALLOT_BILL;
            Context["isAllotBillLimit"] = LimitSetting.LIMIT_ALLOT_BILL;
            Context["isAllotPriceBillLimit"] = LimitSetting.LIMIT_PRICE_ALLOT_BILL;
            Context["isPrint"] = LimitSetting.LIMIT_ALLOTAPPLY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_ALLOTAPPLY_EXPORT;
        }

        /// <summary>
        /// Passes the bill type straight to SelectorUtilsService and returns its result unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Deletes the selected request bills in one procedure call. The ID list is joined outside
        /// the try block, so a null list throws to the caller instead of producing a failure
        /// message. An empty list sends an empty string and ends with Result false and counts of 0,
        /// 0 and 0.
        /// </summary>
        [WebMethod]
        public BillOutput DeleteBill(List<long> BillNumberIDList)
        {
            var result = new BillOutput();
            int resultCount = 0;
            var ids = string.Join(",", BillNumberIDList);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // Bill type 22 goes with every bill-number operation in this class, together
                    // with the operator's EID and the address returned by GetIP.
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@BillType", 22);
                    p.Add("@OperateEID", SessionManager.EID);
                    p.Add("@IP", GetIP());

                    // The returned integer is taken as the number of bills actually deleted. For
                    // example, 5 IDs with a result of 3 give Result true and a message reporting 5
                    // total, 3 succeeded and 2 failed.
                    resultCount = db.ExecuteReturnValueProcedure("Gp_BatchDelAllotBill", p);

                    // Any positive count counts as success even if some bills failed; only zero or
                    // a negative value sets Result to false. Both branches build the same
                    // total/succeeded/failed text.
                    if (resultCount > 0)
                    {
                        result.Result = true;
                        result.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = string.Format("本次操作共删除了{0}张单据，删除成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are not rethrown here. The caller gets Result false with a fixed
                    // message, and only ex.Message goes to the log.
                    result.Result = false;
                    result.Message = "单据删除操作失败!";
                    Logger.Error(ex.Message);
                }

                return result;
            }
        }

        [WebMethod]
        public BillOutput StopBillIndex(List<long> BillNumberIDList, string stopReason)
        {
            var result = new BillOutput();
            int resultCount = 0;
            var ids = string.Join(",", BillNumberIDList);
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {

                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@IDs", "");
                    p.Add("@StopReason", stopReason);
                    // The same count rule as DeleteBill applies: a positive value means at least
                    // partial success, and the failed figure is the list count minus the returned
                    // value.
                    resultCount = db.ExecuteReturnValueProcedure("Gp_BatchStopAllotRequest", p);

                    if (resultCount > 0)
                    {
                        result.Result = true;
                        result.Message = string.Format("本次操作共中止了{0}张单据，中止成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = string.Format("本次操作共中止了{0}张单据，中止成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                }
                catch (Exception ex)
                {
                    result.Result = false;
                    result.Message = "单据整单中止操作失败!";
                    Logger.Error(ex.Message);
                }

                return result;
            }
        }

        [WebMethod]
        public BillOutput StopBillDetail(List<long> IDList, string stopReason)
        {
            var result = new BillOutput();

            int resultCount = 0;

            var ids = string.Join(",", IDList);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {

                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", "");
                    p.Add("@IDs", ids);
                    p.Add("@StopReason", stopReason);
                    resultCount = db.ExecuteReturnValueProcedure("Gp_BatchStopAllotRequest", p);

                    if (resultCount > 0)
                    {
                        result.Result = true;
                        result.Message = string.Format("本次操作共中止了{0}行单据明细，中止成功{1}行单据明细,失败{2}行单据明细！", IDList.Count, resultCount, IDList.Count - resultCount);
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = string.Format("本次操作共中止了{0}行单据明细，中止成功{1}行单据明细，失败{2}行单据明细！", IDList.Count, resultCount, IDList.Count - resultCount);
                    }
                }
                catch (Exception ex)
                {
                    result.Result = false;
                    result.Message = "单据明细中止操作失败!";
                    Logger.Error(ex.Message);
                }

                return result;
            }
        }

        /// <summary>
        /// Releases the stop on whole bills through Gp_BatchFreeStopAllotRequest. It uses the same
        /// bill/row parameter split as the stop methods but takes no reason argument.
        /// </summary>
        [WebMethod]
        public BillOutput FreeStopBillIndex(List<long> BillNumberIDList)
        {
            var result = new BillOutput();
            int resultCount = 0;
            var ids = string.Join(",", BillNumberIDList);
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", ids);
                    p.Add("@IDs", "");
                    resultCount = db.ExecuteReturnValueProcedure("Gp_BatchFreeStopAllotRequest", p);
                    if (resultCount > 0)
                    {
                        result.Result = true;
                        result.Message = string.Format("本次操作共解除中止了{0}张单据，解除中止成功{1}张单据,失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = string.Format("本次操作共解除中止了{0}张单据，解除中止成功{1}张单据，失败{2}张单据！", BillNumberIDList.Count, resultCount, BillNumberIDList.Count - resultCount);
                    }
                }
                catch (Exception ex)
                {
                    result.Result = false;
                    result.Message = "单据整单解除中止操作失败!";
                    Logger.Error(ex.Message);
                }

                return result;
            }
        }

        [WebMethod]
        public BillOutput FreeStopBillDetail(List<long> IDList)
        {
            var result = new BillOutput();
            int resultCount = 0;
            var ids = string.Join(",", IDList);
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberIDs", "");
                    p.Add("@IDs", ids);
                    resultCount = db.ExecuteReturnValueProcedure("Gp_BatchFreeStopAllotRequest", p);
                    if (resultCount > 0)
                    {
                        result.Result = true;
                        result.Message = string.Format("本次操作共解除中止了{0}行单据明细，解除中止成功{1}行单据明细,失败{2}行单据明细！", IDList.Count, resultCount, IDList.Count - resultCount);
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = string.Format("本次操作共解除中止了{0}行单据明细，解除中止成功{1}行单据明细，失败{2}行单据明细！", IDList.Count, resultCount, IDList.Count - resultCount);
                    }
                }
                catch (Exception ex)
                {
                    result.Result = false;
                    result.Message = "单据明细解除中止操作失败!";
                    Logger.Error(ex.Message);
                }

                return result;
            }
        }

        /// <summary>
        /// Returns one row per detail line of the request, with the product ID, the product full
        /// name from Bas_Ptype, and VerifyMQty. Because of the inner joins, a detail line whose PID
        /// has no Bas_Ptype row is left out, and an unknown bill number gives no rows rather than
        /// an error.
        /// </summary>
        [WebMethod]
        public IHashObjectList getVerifyQty(long BillNumberID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    string sql = @"SELECT B.PID,P.FullName, B.VerifyMQty FROM Bill_AllotRequestIndex A
                                INNER JOIN Bill_AllotRequestBill B ON A.BillNumberId=B.BillNumberID 
                                INNER JOIN Bas_Ptype P ON P.PID=B.PID
                                WHERE A.BillNumberId = @BillNumberID";
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", BillNumberID);
                    return db.Select(sql, p);
                }
                catch (Exception e)
                {
                    // Unlike the batch actions, the read methods log the message and then rethrow,
                    // so the page sees the failure as an exception.
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Counts the bill's detail rows with bill type 22 and IsBillRefer = 0. A bill whose rows
        /// are all referenced, or a bill number with no rows, yields 0.
        /// </summary>
        [WebMethod]
        public int GetNotReferCount(long BillNumberID)
        {
            //获取未引用的行数
            int count = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    string sql = "SELECT COUNT(*) FROM Bill_AllotRequestBill WHERE BillNumberID = @BillNumberID AND BillType = 22  AND IsBillRefer=0";
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", BillNumberID);
                    count = db.ExecuteScalar<int>(sql, p);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
                return count;
            }
        }

        /// <summary>
        /// Sends a business message to the bill's maker listing the changed quantities, then
        /// records an operation log. newVerifyQty and pFullName are paired by index, so pFullName
        /// needs at least as many entries as the lines written. A shorter list throws, and the
        /// exception is logged and rethrown.
        /// </summary>
        [WebMethod]
        public void sendMessage(long BillNumberID, string BillCode, long Maker, List<decimal> newVerifyQty, List<string> pFullName)
        {
            try
            {
                MessageInfo messageInfo = new MessageInfo();

                MessageParams messageParams = new MessageParams();
                messageParams.MessageType = 3;  //业务消息类型为3
                messageParams.Sender = SessionManager.EID;
                messageParams.SendTime = DateTime.Now;
                messageParams.BillNumberID = BillNumberID;
                messageParams.BillType = 22; //单据类型固定
                // Recipients is a string, so the single maker ID is sent in its text form.
                messageParams.Recipients = Maker.ToString(); //单据制单人
                messageParams.Message = "单据编号：" + BillCode + "的调拨申请单" + "\n"; //信息，固定内容加传入需要变化的信息
                // At most the first three items are listed. Indexes 0, 1 and 2 each get their own
                // line; at index 3 a single "..." line is added and the loop stops. For 5
                // quantities the text holds three item lines and one ellipsis line; for 3 or fewer
                // no ellipsis appears.
                for (int i = 0; i < newVerifyQty.Count; i++)
                {
                    if (i <= 2)
                    {
                        messageParams.Message += "【" + pFullName[i] + "】出库仓库修改调拨数量为" + newVerifyQty[i] + "\n";
                    }
                    else
                    {
                        messageParams.Message += "..." + "\n";
                        break;
                    }
                }
                messageParams.Message += "请确认！";
                // The operation log is written only after SendMessage returns, so if sending
                // throws, no log entry is made.
                messageInfo.SendMessage(messageParams);

                //记录日志
                RecordBillOperationLog(BillNumberID, BillCode, BillOperationType.销售发货单数量修改);

            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Writes a bill operation log for an allot request. It reads the bill's index row with
        /// bill type 22, and does nothing if no row is found or if the "BillOperationLogExecute"
        /// logger action is missing or not enabled for writing.
        /// </summary>
        private void RecordBillOperationLog(long BillNumberID, string BillCode, BillOperationType type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                string sql = "SELECT  TOP 1 * FROM Bill_AllotRequestIndex WHERE BillnumberID=@billnumberid AND BillType=22";
                var p1 = new SqlDbParameters();
                p1.Add("@billnumberid", BillNumberID);

                // The context is created here, so whatever db.Transaction holds belongs to this
                // context alone and not to any caller's work.
                var o = db.SelectFirstRow(sql.ToString(), p1, db.Transaction);
                if (o != null)
                {
                    var LogPath = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                    if (LogPath != null && LogPath.IsWrite("BillOperationLogExecute"))
                    {
                        // Header values are copied from the loaded row, with each GetValue call
                        // given a default ("" for billdate, 0 for the numeric fields). draft is
                        // always true, and the operator and IP come from the session and GetIP.
                        var po = new HashObject();
                        po.Add("billnumberid", BillNumberID);
                        po.Add("billtype", 22);
                        po.Add("billcode", BillCode);
                        po.Add("billdate", o.GetValue<string>("billdate", ""));
                        po.Add("dealbid", o.GetValue<int>("dealbid", 0));
                        po.Add("bid", o.GetValue<int>("bid", 0));
                        po.Add("eid", o.GetValue<int>("eid", 0));
                        po.Add("did", o.GetValue<int>("did", 0));
                        po.Add("ntotalmoney", o.GetValue<decimal>("ntotalmoney", 0));
                        po.Add("operationtype", type);
                        po.Add("operateeid", SessionManager.EID);
                        po.Add("draft", true);
                        po.Add("ip", GetIP());
                        LogWrite.BillOperation(po);
                    }
                }
            }
        }

        /// <summary>
        /// Counts index rows with this bill number without filtering on bill type, unlike
        /// GetNotReferCount.
        /// </summary>
        [WebMethod]
        public int CheckBill(long BillNumberID)
        {
            //检查单据是否已被删除
            int count = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    string sql = "SELECT Count(*) FROM Bill_AllotRequestIndex WHERE BillNumberId = @BillNumberID";
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", BillNumberID);
                    count = db.ExecuteScalar<int>(sql, p);
                    return count;

                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// The value returned is the IsDone column converted by ExecuteScalar&lt;int&gt;, not a row
        /// count.
        /// </summary>
        [WebMethod]
        public int CheckBillIsDone(long BillNumberID)
        {
            int count = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    string sql = "SELECT IsDone FROM Bill_AllotRequestIndex WHERE BillNumberId = @BillNumberID";
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", BillNumberID);
                    count = db.ExecuteScalar<int>(sql, p);
                    return count;

                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Asks GP_AllotRequestIndexToBill to generate allot bills from whole requests. Type
        /// "AllotPriceBill" picks the price-change label for the message, and any other value keeps
        /// the same-price label; Type itself is passed to the procedure unchanged.
        /// </summary>
        [WebMethod]
        public string BillIndexToBill(List<int> BillNumberIDList, string Type)
        {
            //流转生成调拨单
            string ids = String.Join(",", BillNumberIDList);
            int Flag = -1;

            string typeName = "同价调拨单";
            if (Type == "AllotPriceBill")
            {
                typeName = "变价调拨单";
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    string errorInfo = string.Empty;

                    var p = new SqlDbParameters();
                    p.Add("@OperatorID", SessionManager.EID);
                    p.Add("@BillNumberID", ids);
                    p.Add("@Type", Type);
                    // The conversion calls send the raw UserHostAddress rather than the checked
                    // value that GetIP returns.
                    p.Add("@clientip", base.HttpContext.Request.UserHostAddress);
                    // @returnMsg is an output parameter and is read only after the call. The code
                    // below treats it either as a comma-separated list of new bill codes or as
                    // error text, depending on Flag.
                    p.Add("@returnMsg", "", DbType.String, ParameterDirection.Output);
                    Flag = db.ExecuteReturnValueProcedure("GP_AllotRequestIndexToBill", p);
                    errorInfo = p.Get<string>("@returnMsg");
                    string NewBillCodeList = "";

                    // Only a non-negative flag turns the returned text into a code list. A newline
                    // is inserted after every comma, so "A1,A2" becomes "A1," followed by "A2" on
                    // the next line. On a negative flag NewBillCodeList stays empty.
                    if (Flag >= 0)
                    {
                        foreach (var str in errorInfo)
                        {
                            NewBillCodeList += str;
                            if (str == ',')
                            {
                                NewBillCodeList += "\n";
                            }
                        }
                    }

                    string strNew;
                    // Flag 0, or any returned text with a non-negative flag, gives the code-list
                    // message; Flag 0 with empty text shows empty brackets. A negative flag always
                    // falls to the else branch and returns the raw errorInfo.
                    if (Flag == 0 || NewBillCodeList != "")
                    {
                        if (NewBillCodeList == "")
                        {
                            strNew = "生成的" + typeName + "单据编号为:【】";
                        }
                        else
                        {
                            strNew = "生成的" + typeName + "单据编号为:\n" + NewBillCodeList;
                        }
                    }
                    else
                    {
                        strNew = errorInfo;
                    }
                    return strNew;


                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        [WebMethod]
        public string BillDetailToBill(List<int> IDList, string Type)
        {
            string ids = String.Join(",", IDList);
            int Flag = -1;
            string typeName = "同价调拨单";
            if (Type == "AllotPriceBill")
            {
                typeName = "变价调拨单";
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    string errorInfo = string.Empty;

                    var p = new SqlDbParameters();
                    p.Add("@OperatorID", SessionManager.EID);
                    p.Add("@ID", ids);
                    p.Add("@Type", Type);
                    p.Add("@clientip", base.HttpContext.Request.UserHostAddress);
                    p.Add("@returnMsg", "", DbType.String, ParameterDirection.Output);
                    Flag = db.ExecuteReturnValueProcedure("GP_AllotRequestDetailToBill", p);
                    errorInfo = p.Get<string>("@returnMsg");
                    string NewBillCodeList = "";
                    foreach (var str in errorInfo)
                    {
                        NewBillCodeList += str;
                        if (str == ',')
                        {
                            NewBillCodeList += "\n";
                        }
                    }
                    string strNew;
                    if (Flag == 0 && NewBillCodeList != "")
                    {
                        strNew = "生成的" + typeName + "单据编号为:\n" + NewBillCodeList;
                    }
                    else
                    {
                        strNew = errorInfo;
                    }
                    return strNew;

                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Reads both state columns of the bill's index row in one query; SelectFirstRow returns at
        /// most the first matching row.
        /// </summary>
        [WebMethod]
        public IHashObject getBillState(long BillNumberID)
        {
            IHashObject s = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                try
                {
                    string sql = "SELECT IsDone,IsBillRefer FROM Bill_AllotRequestIndex WHERE BillNumberId = @BillNumberID";
                    var p = new SqlDbParameters();
                    p.Add("@BillNumberID", BillNumberID);
                    s = db.SelectFirstRow(sql, p);
                    return s;

                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Picks the client address from the X-Forwarded-For header, then REMOTE_ADDR, then
        /// UserHostAddress, taking the first non-empty one. Without a current HttpContext or
        /// request it returns an empty string.
        /// </summary>
        private string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }
            HttpRequest Request = System.Web.HttpContext.Current.Request;
            if (Request == null)
            {
                return string.Empty;
            }
            string userIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(userIP))
            {
                userIP = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(userIP))
            {
                userIP = Request.UserHostAddress;
            }
            // 非法 IP
            string patternIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(userIP) && Regex.IsMatch(userIP, patternIP))
            {
                return userIP;
            }
            else
            {
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// Returns a fixed page ID and title that do not depend on any request state.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_ALLOTAPPLY_QUERY",
                PageTitle = "调拨申请单查询"
            };
        }
    }
}
