/*
 * Handles one API call from start to finish. It writes the caller's user id, database name and
 * connection string into the ASP.NET session, then loads the login user and account record from
 * the master database and stores them in the session too. Next it hands the call to the invoker
 * for the request's service code. A missing or failed result becomes a generic failure. On success
 * it stores a fresh GUID as the app's key in FMD_ApiInfo inside a transaction and returns the
 * result as JSON, encrypting the key and the JSON when the request asks for it.
 */
using Galbenia.Configuration;
using Galbenia.Data;
using TelriDor.Common.Encrypt.AES;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Invoker.Bill;
using TelriDor.Web.Api.Invoker.Basic;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.MasterDB;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.Api.Invoker
{
    /// <summary>
    /// Holds no per-call state apart from the static session key names. Invoke reads and writes
    /// HttpContext.Current.Session directly, so it can only run inside a request that has session
    /// state enabled.
    /// </summary>
    public class ApiInvoker : IApiInvoker
    {
        public ApiInvoker() { }

        /// <summary>
        /// Session key names come from app settings, with a default for each; for example, if
        /// "TelriDor.Session.UserID" is not configured the key is "userid". They are static
        /// readonly, so they are read once when the type is initialised and later setting changes
        /// are not seen.
        /// </summary>
        public static readonly string SessionUserKey = AppSettings.GetString("TelriDor.Session.UserID", "userid");
        public static readonly string SessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");
        /// <summary>
        /// This key's setting name is "LogModule.ConnectionStringSessionVar", with
        /// "connectionString" as the default.
        /// </summary>
        public static readonly string SessionConnectionKey = AppSettings.GetString("LogModule.ConnectionStringSessionVar", "connectionString");
        public static readonly string SessionUserInfo = AppSettings.GetString("TelriDor.Session.UserInfo", "userinfo");

        /// <summary>
        /// Expects apiParam, its ApiInfo and its MethodDescriptor to be non-null, because all of
        /// them are dereferenced before any check. Returns a result whose Code is ExecuteFailed on
        /// any failure path.
        /// </summary>
        public ExecuteResult Invoke(ApiParameter apiParam)
        {
            // Starts as ApiCode.Null so that a service code with no case below leaves it Null. The
            // check after the switch then reports it as ExecuteFailed; Null, ApiBinding,
            // AllocateToken and RefreshToken all end up this way.
            ExecuteResult ret = new ExecuteResult(ApiCode.Null, "");

            // These session writes happen before dispatch, so any code run by the invoker that
            // reads these keys sees this request's user and database.
            HttpContext.Current.Session[SessionUserKey] = apiParam.UserId;
            HttpContext.Current.Session[SessionDBNameKey] = apiParam.ApiInfo.DBName;
            HttpContext.Current.Session[SessionConnectionKey] = ConnectionUtils.GetConnectionString(apiParam.ApiInfo.DBName);

            // This first master context serves only the user and account lookups, and it is
            // disposed before dispatch.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())//获取当前用户信息
            {
                // The database name cannot be passed as a parameter inside a [..] identifier, so
                // any ']' is doubled instead; for example ab]c becomes [ab]]c]. A null name
                // becomes an empty string.
                var dbName = (apiParam.ApiInfo.DBName ?? "").Replace("]", "]]");
                var sql = new StringBuilder();
                // The IF EXISTS guard compares the raw, unescaped name with sys.databases. If no
                // such database exists, the batch returns no rows.
                sql.AppendFormat(@"
                            if EXISTS (select 1 from sys.databases where name =@dbname)
                            BEGIN
                                    SELECT Top 1
                                                   e.typeid as etypeid
                                                    ,e.eid as userid
                                                    ,e.fullname
                                                    ,e.usercode
                                                    ,l.isapp
                                                    ,l.iserp
                                                    ,l.ispos
                                                    ,l.issys
                                                    ,e.[sid]
                                    FROM [{0}].dbo.Sys_LoginUser l INNER JOIN  [{0}].dbo.Bas_Employee e ON l.eid=e.eid
                                    where l.EID=@EID
                            END ", dbName);
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@EID", apiParam.UserId);
                dbParameters.Add("@dbname", apiParam.ApiInfo.DBName);
                // With no matching database or login row, FirstOrDefault gives null and an empty
                // LoginUserInfo is used, so Invoke carries on with default user fields instead of
                // failing.
                var userInfo = dbContext.Query<LoginUserInfo>(sql.ToString(), dbParameters).FirstOrDefault() ?? new LoginUserInfo();

                // Reads the account row for the same database name from the master's
                // FMD_AccountList. The query has no ORDER BY, so if names repeat, FirstOrDefault
                // takes whichever row comes back first.
                var sql2 = @"
                                SELECT   [id]
                                              ,aguid
                                              ,acode
                                              ,aname
                                              ,dbname
                                              ,display
                                              ,displayorder
                                              ,actived
                                              ,createtime
                                FROM [dbo].[FMD_AccountList]
                                WHERE   DBName=@dbname";
                // A new parameter collection is built so the first query's @EID is not sent with
                // this query.
                dbParameters = new SqlDbParameters();
                dbParameters.Add("@dbname", apiParam.ApiInfo.DBName);
                // If no account row exists, a default AccountList_Model is used, and the fields
                // copied below take its default values.
                var account = dbContext.Query<AccountList_Model>(sql2, dbParameters).FirstOrDefault() ?? new AccountList_Model();

                userInfo.IsActived = account.Actived;
                // IsLoginOpManage is always set to false on this path, whatever the login row
                // holds.
                userInfo.IsLoginOpManage = false;
                userInfo.AccountID = account.ID;
                userInfo.AccountCode = account.ACode;
                userInfo.AccountName = account.AName;

                // This uses TelriDorSessionSettings.SessionUserInfo, not this class's own
                // SessionUserInfo field, so readers must look under that key.
                HttpContext.Current.Session[TelriDorSessionSettings.SessionUserInfo] = userInfo;
            }

            // Each invoker gets the service type, the method name and the parameter values. Bill
            // invokers also get the BillType that selects the document kind.
            switch (apiParam.MethodDescriptor.ServiceCode)
            {
                case ServiceCode.Ptype:
                    ret = new PtypeInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues).Invoke();
                    break;
                case ServiceCode.Btype:
                    ret = new BtypeInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues).Invoke();
                    break;
                case ServiceCode.Ktype:
                    ret = new KtypeInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues).Invoke();
                    break;
                case ServiceCode.Dtype:
                    ret = new DtypeInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues).Invoke();
                    break;
                case ServiceCode.Etype:
                    ret = new EtypeInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues).Invoke();
                    break;
                ///单据 单据类型定义：dbo.Bill_Control BillType
                case ServiceCode.SaleOrderBill:
                    ret = new SaleOrderBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.SALEORDER_VCHTYPE).Invoke();
                    break;
                case ServiceCode.SaleBill:
                    //销售出库单
                    ret = new SaleBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.SALE_VCHTYPE).Invoke();
                    break;
                case ServiceCode.SaleBackBill:
                    //销售退货单
                    ret = new SaleBackBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.SALEBACK_VCHTYPE).Invoke();
                    break;
                case ServiceCode.SaleGoodsExchangeBill:
                    ret = new SaleGoodsExchangeBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.SALEGOODS_EXCHANGE_VCHTYPE).Invoke();
                    break;
                case ServiceCode.RetailBill:
                    ret = new RetailBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.RETAILSALE_VCHTYPE).Invoke();
                    break;
                // BuyOrderBill, BuyBill and BuyBackBill all share BuyBillInvoker and differ only
                // in the BillType passed.
                case ServiceCode.BuyOrderBill:
                    ret = new BuyBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.BUYORDER_VCHTYPE).Invoke();
                    break;
                case ServiceCode.BuyBill:
                    ret = new BuyBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.BUY_VCHTYPE).Invoke();
                    break;
                case ServiceCode.BuyBackBill:
                    ret = new BuyBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.BUYBACK_VCHTYPE).Invoke();
                    break;
                case ServiceCode.AllotBill:
                    ret = new AllotBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.ALLOT_VCHTYPE).Invoke();
                    break;
                case ServiceCode.AllotPriceBill:
                    ret = new AllotPriceBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.PRICE_ALLOT_VCHTYPE).Invoke();
                    break;
                case ServiceCode.OtherOutBill:
                    ret = new OtherOutBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.OTHEROUTBILL_VCHTYPE).Invoke();
                    break;
                case ServiceCode.OtherInBill:
                    // OtherIn is routed to AllotBillInvoker with BillType.OTHERINBILLL_VCHTYPE.
                    ret = new AllotBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.OTHERINBILLL_VCHTYPE).Invoke();
                    break;
                case ServiceCode.StockCheckBill:
                    ret = new StockCheckBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.StockCheck_VCHTYPE).Invoke();
                    break;
                case ServiceCode.GatheringBill:
                    ret = new GatheringBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.GATHERING_VCHTYPE).Invoke();
                    break;
                case ServiceCode.PaymentBill:
                    ret = new PaymentBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.PAYMENT_VCHTYPE).Invoke();
                    break;
                case ServiceCode.PreSettleBill:
                    ret = new PreSettleBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.PREGATHER_VCHTYPE).Invoke();
                    break;
                case ServiceCode.PreSettlePayBill:
                    ret = new PreSettlePayBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.PREPAY_VCHTYPE).Invoke();
                    break;
                case ServiceCode.CashExpenseBill:
                    ret = new CashExpenseBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.CASH_EXPENSE_VCHTYPE).Invoke();
                    break;
                case ServiceCode.ExpenseBill:
                    ret = new ExpenseBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.Expense).Invoke();
                    break;
                case ServiceCode.InComeBill:
                    ret = new InComeBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, BillType.OTHER_INCOME_VCHTYPE).Invoke();
                    break;
                // This case and the two self-made cases below pass (BillType)(-1) instead of a
                // named bill type.
                case ServiceCode.PassVchBatch:
                    ret = new PassVchBatchInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, (BillType)(-1)).Invoke();
                    break;
                case ServiceCode.SelfMadeMaterialBill:
                    ret = new SelfMadeMaterialInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, (BillType)(-1)).Invoke();
                    break;
                case ServiceCode.SelfMadeReceiveBill:
                    // This is the only invoker that also gets the whole apiParam. It is set
                    // through ApiParams in the object initializer, which runs before Invoke.
                    ret = new SelfMadeReceiveBillInvoker(apiParam.MethodDescriptor.ServiceType,
                        apiParam.MethodDescriptor.Method.Name,
                        apiParam.MethodDescriptor.ParameterValues, (BillType)(-1))
                    { ApiParams = apiParam }.Invoke();
                    break;
            }

            // The failure path returns before the key update. The stored AESKey is then unchanged,
            // ret.AESKey stays unset, and Result is not serialized.
            if (ret.Code == (int)Dto.ApiCode.Null || ret.Code == (int)Dto.ApiCode.ExecuteFailed)
            {
                ret.Code = (int)Dto.ApiCode.ExecuteFailed;
                ret.Code_Str = Dto.ApiCode.ExecuteFailed.ToString();
                ret.Msg = "执行失败，请确认后重试！";

                return ret;
            }

            // This second master context exists only to save the new key, inside its own
            // transaction.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                try
                {
                    dbContext.BeginTransaction();

                    // Each successful call makes a new GUID key. The UPDATE matches on both AppID
                    // and AppSecret, so if no row matches it changes nothing and the call still
                    // returns success.
                    var key = Guid.NewGuid().ToString();
                    var sql = "UPDATE dbo.FMD_ApiInfo SET AESKey=@aeskey WHERE AppID=@appid AND AppSecret=@appsecret";
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@aeskey", key);
                    dbParameters.Add("@appid", apiParam.AppId);
                    dbParameters.Add("@appsecret", apiParam.ApiInfo.AppSecret);

                    dbContext.Execute(sql, dbParameters, dbContext.Transaction);

                    // When IsEncry is set, the key is RSA-encrypted with the client's public key.
                    // The client must decrypt it with its private key before it can AES-decrypt
                    // Result; otherwise the key is returned in plain text.
                    ret.AESKey = apiParam.IsEncry ? RSA.Encrypt(apiParam.ApiInfo.ClientPublicKey, key) : key;

                    //返回result加密
                    var json = JsonConvert.SerializeObject(ret.Result);
                    // Result is replaced with a string: the JSON itself when not encrypting, or
                    // its AES ciphertext under the new key.
                    ret.Result = apiParam.IsEncry ? AESUtils.Encrypt(json, key) : json;

                    // Commit comes after serialization and encryption, so an exception in either
                    // step rolls back the key change.
                    dbContext.Commit();
                    return ret;
                }
                catch (Exception)
                {
                    // Rollback runs only if a transaction was started. The exception is caught
                    // here and not rethrown, so the caller sees only the generic failure code and
                    // message.
                    if (dbContext.HasBeginTransaction()) { dbContext.Rollback(); }

                    ret.Code = (int)Dto.ApiCode.ExecuteFailed;
                    ret.Code_Str = Dto.ApiCode.ExecuteFailed.ToString();

                    ret.Msg = "执行失败，请确认后重试！";

                    return ret;
                }
            }
        }
    }
}
