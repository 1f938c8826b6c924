/*
 * Supporting helpers for batch posting and batch audit of bills. Two helpers read table names from
 * Sys_BillName, and a fixed switch maps each bill type to its main table, basis table, key column
 * and serial flag. DealCostPrice blocks return-type bills whose cost price is -1: it first calls a
 * stored procedure, then checks each detail row, using GetDetailTableName to name the detail
 * table. RecordBillOperationLog writes a batch-pass log entry that carries the index-row figures
 * and the client IP from GetIP. The query helpers run on the IDbContext passed in, and most of
 * them join its transaction; the logging helper resolves and disposes its own context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;

using Galbenia.Web.Script;
using TelriDor;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Report;
using TelriDor.Web.Models.UserDefine;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

using TelriDor.Web.BillPublicService;

using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    public partial class PassVchBatch : TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch, TelriDor.Web.CoreModules.Application.Common.IPassVchBatch, Galbenia.Dependency.ITransientDependency {
        private string GetDetailTableName(IDbContext dbContext, BillType billtype)
        {
            // TOP 1 keeps the lookup to a single row; the value read is the bill type's
            // detailtable column.
            string sql = "SELECT TOP 1 detailtable FROM dbo.Sys_BillName WHERE BillType=@billtype";
            SqlDbParameters pars = new SqlDbParameters();
            // The enum is cast to int so the parameter carries the numeric bill type stored in
            // Sys_BillName.
            pars.Add("@billtype", (int)billtype);
            // The lookup runs inside the caller's transaction. The returned name is later
            // concatenated straight into SQL by DealCostPrice, so it must be a bare table name.
            string detailTable = dbContext.QueryFirstOrDefault(sql.ToString(), pars, dbContext.Transaction).detailtable;
            return detailTable;
        }
        /// <summary>
        /// 取二级单据详细表名
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private string GetDoubleDetailTableName(IDbContext dbContext, BillType billtype)
        {
            // Same lookup as GetDetailTableName, but it reads detailtable2, the second-level
            // detail table for the bill type.
            string sql = "SELECT TOP 1 detailtable2 FROM dbo.Sys_BillName WHERE BillType=@billtype";
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billtype", (int)billtype);
            string detailTable = dbContext.QueryFirstOrDefault(sql.ToString(), pars, dbContext.Transaction).detailtable2;
            return detailTable;
        }

        /// <summary>
        /// 取单据表名及字段
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private HashObject GetDataTableName(BillType billType)
        {
            // These defaults stand unless a case overrides them: basis table Bas_PType keyed by
            // PID, with no serial numbers. A bill type that no case names still returns these
            // product defaults, but with an empty dbname. For example, BUY_VCHTYPE gives
            // Bill_BuyBill, Bas_PType, PID and 1.
            string dbName = string.Empty;
            string dbType = "Bas_PType";
            string dbTypeID = "PID";
            int ifHaveSerial = 0;

            // Money-type bills switch the basis to AC_items keyed by AID. PClassMoveBill is the
            // exception: it uses table MoneyBill and key ATypeID. Debt-adjustment bills use
            // Bas_BType keyed by BID.
            switch (billType)
            {
                case BillType.ACCOUNT_CREDENCE_VCHTYPE:
                    dbName = "Bill_AccountCredence";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.QP_CENTCHANGE_VCHTYPE:
                    dbName = "Bill_VipPointExchangeBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.CHANGE_PRICE_VCHTYPE:
                    dbName = "Bill_AdPriceBill";
                    break;
                // This case names MoneyBill, not Bill_MoneyBill, and uses ATypeID rather than AID.
                case BillType.PClassMoveBill:
                    dbName = "MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "ATypeID";
                    break;
                case BillType.OTHER_INCOME_VCHTYPE:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.ReceiveSub:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.EXPENSE_VCHTYPE:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.ReceiveAdjust:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.PayAdjust:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.EXPENSE_CASH_VCHTYPE:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.GATHERING_VCHTYPE:
                    dbName = "Bill_GatheringBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.PUTMONEY_ADD_VCHTYPE:
                    dbName = "Bill_AdDebtBill";
                    dbType = "Bas_BType";
                    dbTypeID = "BID";
                    break;
                case BillType.GETMONEY_ADD_VCHTYPE:
                    dbName = "Bill_AdDebtBill";
                    dbType = "Bas_BType";
                    dbTypeID = "BID";
                    break;
                case BillType.MONEY_CHANGE_VCHTYPE:
                    dbName = "Bill_MoveMoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.AccountSet:
                    dbName = "Bill_MoneyBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.PAYMENT_VCHTYPE:
                    dbName = "Bill_PayBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.PACKET_VCHTYPE:
                    dbName = "Bill_PacketBill";
                    break;
                case BillType.PUTMONEY_REDUCE_VCHTYPE:
                    dbName = "Bill_AdDebtBill";
                    dbType = "Bas_BType";
                    dbTypeID = "BID";
                    break;
                case BillType.GETMONEY_REDUCE_VCHTYPE:
                    dbName = "Bill_AdDebtBill";
                    dbType = "Bas_BType";
                    dbTypeID = "BID";
                    break;
                case BillType.ALLOT_VCHTYPE:
                    dbName = "Bill_MoveBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.BUY_VCHTYPE:
                    dbName = "Bill_BuyBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.BUYBACK_VCHTYPE:
                    dbName = "Bill_BuyBackBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                    dbName = "Bill_BuyGoodsExchangeBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.GET_VCHTYPE:
                    dbName = "Bill_OverFlowBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.LOSE_VCHTYPE:
                    dbName = "Bill_LoseBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.PRICE_ALLOT_VCHTYPE:
                    dbName = "Bill_MoveBjBill";
                    break;
                case BillType.RETAILSALE_VCHTYPE:
                    dbName = "Bill_RetailBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.RetailBackBill:
                    dbName = "Bill_RetailBackBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.SALE_VCHTYPE:
                    dbName = "Bill_SaleBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.SALEBACK_VCHTYPE:
                    dbName = "Bill_SaleBackBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                    dbName = "Bill_SaleGoodsExchangeBill";
                    ifHaveSerial = 1;
                    break;
                case BillType.PREGATHER_VCHTYPE:
                    dbName = "Bill_PreBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.PREPAY_VCHTYPE:
                    dbName = "Bill_PreBill";
                    dbType = "AC_items";
                    dbTypeID = "AID";
                    break;
                case BillType.OTHEROUTBILL_VCHTYPE:
                    dbName = "Bill_OtherInOutBill";
                    // Setting 0 here gives the same value as the default, so other in/out bills
                    // report no serial numbers.
                    ifHaveSerial = 0;
                    break;
                case BillType.OTHERINBILLL_VCHTYPE:
                    dbName = "Bill_OtherInOutBill";
                    ifHaveSerial = 0;
                    break;
                default:
                    dbName = string.Empty;
                    break;
            }
            // The keys are lower-case, so readers must ask for dbname, dbtype, dbtypeid and
            // ifhaveserial exactly.
            return new HashObject
            {
                {"dbname",dbName},
                {"dbtype",dbType},
                {"dbtypeid",dbTypeID},
                {"ifhaveserial",ifHaveSerial}
            };
        }

        //封装返回结果的方法
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, int BillNumberid = 0)
        {
            // This only builds and returns the result object; nothing is thrown. BillNumberid
            // defaults to 0 when the caller has no bill to point at.
            return new BillResultOutput(new BillHandleResult() { Type = type, Message = msg, BillNumberid =BillNumberid});
        }
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            // This overload carries a list of detail messages in MetaData and leaves BillNumberid
            // at its default.
            return new BillResultOutput(new BillHandleResult() { Type = type, Message = msg,MetaData=msgs});
        }

        /// <summary>
        /// Holds three check flags set together by the constructor. The constructor's parameter
        /// order (goods number, item, cargo) differs from its assignment order, but each argument
        /// goes to the property of the same name.
        /// </summary>
        internal struct CheckPtypeOption
        {
            internal CheckPtypeOption(bool checkGoodsNumber, bool checkItem, bool checkCargo)
            {
                this.CheckItem = checkItem;
                this.CheckCargo = checkCargo;
                this.CheckGoodsNumber = checkGoodsNumber;
            }

            internal Boolean CheckGoodsNumber { get; set; }
            internal Boolean CheckCargo { get; set; }
            internal Boolean CheckItem { get; set; }
        }
        /// <summary>
        /// 批量过账及审核时特殊过账处理
        /// </summary>
        /// <param name="dbContext">事务</param>
        /// <param name="bill">单据信息</param>
        /// <param name="msg">处理信息</param>
        private bool DealCostPrice(IDbContext dbContext, BillBatchPassInfoDetail bill,ref string msg)
        {
            // A true return means msg is set and the bill cannot be batch posted. A false return
            // means no objection was found, or the check does not apply. Checks run only when the
            // Costing setting is 1, 3 or 4 and the bill is a sale-exchange, sale-return,
            // purchase-return or retail-return bill.
            BillType billType = bill.BillType;
            //批量过账只处理退货单，退货入库单
            if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4)
            {
                //只处理退货单，退货入库单
                if (billType == BillType.SALEGOODS_EXCHANGE_VCHTYPE || billType == BillType.SALEBACK_VCHTYPE || billType == BillType.BUYBACK_VCHTYPE || billType==BillType.RetailBackBill)
                {
                    // The stored procedure runs first, in the caller's transaction. If its output
                    // is positive, the whole bill is rejected before any rows are read.
                    try {
                        SqlDbParameters pars2 = new SqlDbParameters();
                        pars2.Add("@intBillNumberID", bill.BillNumberID);
                        pars2.Add("@intBillType", (int)bill.BillType);
                        // @intReturn is declared as an output parameter so its value can be read
                        // back after Execute.
                        pars2.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);

                        dbContext.Execute("GP_BatchPost_Deal_CostPrice", pars2, dbContext.Transaction, commandType:System.Data.CommandType.StoredProcedure);

                        int res = pars2.Get<int>("@intReturn");
                        if (res>0)
                        {
                            msg = string.Format("单据【{0}】中有商品的成本单价为-1，不支持批量过账，请打开这张单，点【审核过账】进行过账！", bill.BillCode);
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        msg = string.Format("单据【{0}】处理退货入库成本发生异常！错误：{1}", bill.BillCode,e.Message);
                        return true;
                    }

                    // Detail rows come from the table named in Sys_BillName for this bill type.
                    // IsService=0 in the join leaves service items out of the check.
                    string detailTableName = this.GetDetailTableName(dbContext, billType);
                    string sqlCmd = "SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod,a.GoodsCostPrice  FROM "
                    + detailTableName + " a  INNER JOIN Bas_ptype p ON a.pid=p.pid AND P.IsService=0 WHERE BillNumberId=@billnumberid";
                    // Exchange bills also select InOrOut, so that incoming lines can be told apart
                    // from outgoing ones below.
                    if (billType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                    {
                        sqlCmd = "SELECT a.pid,p.FullName,a.GoodsNumber,p.CostingMethod,a.GoodsCostPrice,a.InOrOut  FROM "
                            + detailTableName + " a  INNER JOIN Bas_ptype p ON a.pid=p.pid AND P.IsService=0 WHERE BillNumberId=@billnumberid";
                    }

                    SqlDbParameters selectPars = new SqlDbParameters();
                    selectPars.Add("@billnumberid", bill.BillNumberID);
                    IHashObjectList dt = dbContext.Select(sqlCmd, selectPars, dbContext.Transaction);
                    // A null or empty result set checks nothing, and the method falls through to
                    // false.
                    if (dt != null && dt.Count > 0)
                    {
                        foreach (HashObject row in dt)
                        {
                            // With Costing 3, every line is checked. With Costing 4, only items
                            // whose own CostingMethod is 3 are checked. With Costing 1, only the
                            // stored-procedure check applies. For example, under Costing 4 a line
                            // whose item has CostingMethod 1 passes even with a cost price of -1.
                            if (billType == BillType.SALEBACK_VCHTYPE || billType == BillType.BUYBACK_VCHTYPE || billType==BillType.RetailBackBill)
                            {
                                //全平均
                                if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && row.GetValue<int>("costingmethod", 0) == 3))
                                {
                                    // The fallback passed to GetValue here is also -1, so a line
                                    // without a readable cost price is rejected the same way as a
                                    // -1 price. The first such line ends the loop.
                                    if (row.GetValue<int>("goodscostprice", -1) == -1)
                                    {
                                        msg = string.Format("单据【{0}】中商品【{1}】成本单价为-1，不支持批量过账，请打开这张单，点【审核过账】进行过账！", bill.BillCode, row.GetValue<string>("fullname", string.Empty).ToString());
                                        return true;
                                    }
                                }
                            }
                            if (billType == BillType.SALEGOODS_EXCHANGE_VCHTYPE)
                            {
                                // Only incoming lines (InOrOut 0) of an exchange bill get the
                                // cost-price check; outgoing lines are not examined.
                                if (row.GetValue<int>("inorout", 0) == 0)//入库情况下
                                {
                                    //全平均
                                    if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && row.GetValue<int>("costingmethod", 0) == 3))
                                    {
                                        if (row.GetValue<int>("goodscostprice", -1) == -1)
                                        {
                                            msg = string.Format("单据【{0}】中商品【{1}】成本单价为-1，不支持批量过账，请打开这张单，点【审核过账】进行过账！", bill.BillCode, row.GetValue<string>("fullname", string.Empty).ToString());
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
            // This is reached when the settings or bill type are out of scope, or when every
            // checked line has a usable cost price.
            return false;
        }


        
        /// <summary>
        /// 记录单据批量审核审核过账日志
        /// </summary>
        /// <param name="bill"></param>
        private void RecordBillOperationLog(BillBatchPassInfoDetail bill)
        {
            // The context is resolved from the IoC container and disposed by the using block,
            // rather than being received from the caller.
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //取单据信息
                string selectCMD = string.Format("SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", BillIndexHelper.GetIndexTableName(bill.BillType));
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@billnumberid", bill.BillNumberID);
                pars.Add("@billtype", bill.BillType);
                IHashObject info = db.SelectFirstRow(selectCMD.ToString(), pars, db.Transaction, timeout: null, commandType: System.Data.CommandType.Text);

                // When no index row is found, nothing is logged and no message is raised.
                if (info != null)
                {
                    var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                    // An entry is written only if the named logger resolves and reports that this
                    // log kind is enabled.
                    if (logger != null && logger.IsWrite("BillOperationLogExecute"))
                    {
                        HashObject data = new HashObject();
                        data.Add("billnumberid", bill.BillNumberID);
                        data.Add("billtype", bill.BillType);
                        data.Add("billcode", bill.BillCode);
                        data.Add("billdate", bill.BillDate);
                        // Partner, employee, department and total come from the index row, with 0
                        // used when a column has no value. Code and date come from the batch item
                        // itself.
                        data.Add("dealbid", info.GetValue<int>("dealbid", 0));
                        data.Add("bid", info.GetValue<int>("bid", 0));
                        data.Add("eid", info.GetValue<int>("eid", 0));
                        data.Add("did", info.GetValue<int>("did", 0));
                        data.Add("ntotalmoney", info.GetValue<decimal>("ntotalmoney", 0));
                        // Each entry is tagged as a batch pass with draft false. The operator is
                        // the session's EID, not the bill's own employee.
                        data.Add("operationtype", TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchPass);
                        data.Add("operateeid", SessionManager.EID);
                        data.Add("draft", false);
                        data.Add("ip", GetIP());

                        LogWrite.BillOperation(data);
                    }
                }
            }
        }

        #region 获取操作人IP
        /// <summary>
        /// 获取单据录入人IP
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            // With no HTTP context, such as work run outside a request, this returns an empty
            // string instead of the loopback fallback.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            //按顺序获取IP
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Sources are tried in order: the X-Forwarded-For header, then REMOTE_ADDR, then
            // UserHostAddress. A later source is used only when the earlier one is null or empty.
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            //检查IP地址格式. 
            string regex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && System.Text.RegularExpressions.Regex.IsMatch(ip, regex))
            {
                return ip;
            }
            // Any value that is missing or fails the pattern is logged as 127.0.0.1.
            return "127.0.0.1";
        }
        #endregion
        #region 自定义单据
        /// <summary>
        /// 取自定义单据主表
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public UserDefineBillIndexEntity GetUserDefineBillIndex(long BillNumberID, int BillType,IDbContext db)
        {
            // The int bill type is converted back to BillType to look up the user-defined index
            // table. If no table is mapped, an empty entity is returned rather than null.
            string table = BillTypeOfTable.GetUserdefineIndexTable(BillType.ToBillType());
            if (table.IsNullOrWhiteSpace())
            {
                return new UserDefineBillIndexEntity();
            }
            // Only the table name is formatted into the SQL; the bill type and bill ID are
            // parameters.
            string sql = string.Format("select * from {0} where BillType=@billtype AND BillNumberId=@billnumberid", table);
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billtype",BillType);
            pars.Add("@billnumberid",BillNumberID);
            var list = db.Query<UserDefineBillIndexEntity>(sql, pars);
            // If a table exists but has no matching row, FirstOrDefault yields null, unlike the
            // empty entity returned when no table is mapped.
            return list.FirstOrDefault();
        }
        /// <summary>
        /// 取自定义单据明细表
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public List<UserDefineBillDetailEntity> GetUserDefineDetails(long BillNumberID, int BillType,IDbContext db)
        {
            // This mirrors GetUserDefineBillIndex for the detail table. Both an unmapped table and
            // an absence of matching rows give an empty list, never null.
            string table = BillTypeOfTable.GetUserDefineDetailTable(BillType.ToBillType());
            if (table.IsNullOrWhiteSpace())
            {
                return new List<UserDefineBillDetailEntity>();
            }
            string sql = string.Format("select * from {0} where BillType=@billtype AND BillNumberId=@billnumberid", table);
            SqlDbParameters pars = new SqlDbParameters();
            pars.Add("@billtype", BillType);
            pars.Add("@billnumberid", BillNumberID);
            var list = db.Query<UserDefineBillDetailEntity>(sql, pars);
            // ToList returns every detail row of the bill as a list.
            return list.ToList();
        }
        #endregion
    }
}
