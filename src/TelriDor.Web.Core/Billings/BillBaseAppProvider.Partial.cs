/*
 * Helpers shared by the bill providers that derive from this class. GenerateBills saves a batch
 * through a save delegate from the caller and logs each bill once it is saved.
 * RecordBillOperationLog writes a fuller log row only when the named logger switch allows it, and
 * stamps the row with the session's EID and the client IP from GetIP. getLoginInfo reads the
 * session and GetBaseCurrency reads the currency table. RountDigit rounds values to the digit
 * counts that Initialize loaded into digitConfig, and SetUserDefineDetailsDataBinder passes
 * user-defined detail fields to the bill public service's provider.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using Galbenia;
using TelriDor.Versions;

namespace TelriDor.Web.Core.Billings
{
    public abstract partial class BillBaseAppProvider
    {
        /// <summary>
        /// Saves bills generated from other bills one by one through save, and logs each saved one
        /// as the given operation. MetaData lists the saved bills' codes (【code】); the first bill
        /// not saved ends the batch with its message, the ones before it staying saved.
        /// </summary>
        protected BillBatchHandleResult GenerateBills<T>(System.Collections.Generic.List<T> inputs, Func<T, BillResultOutput> save, Func<T, string> billCode, Func<T, BillType> billType, Logger.BillOperationLog.BillOperationType type)
        {
            // ids and codes grow only after a bill is saved, so when the loop returns early they
            // hold exactly the bills saved before the failing one.
            var ids = new System.Collections.Generic.List<long>();
            var codes = new System.Collections.Generic.List<string>();
            // A null input list is treated as empty, which gives a Success result with empty ids
            // and codes.
            foreach (var input in inputs ?? new System.Collections.Generic.List<T>())
            {
                var output = save(input);
                // A bill counts as saved only when Result is present and carries a positive
                // BillNumberid. BillResultOutput.Failed (which has no Result) and a Result left at
                // its default id of 0 both end the batch here.
                if (output.Result == null || output.Result.BillNumberid <= 0)
                {
                    // The Result's own Message wins. Without one, the validation errors are joined
                    // with CRLF, and if there are no errors either, the message is empty.
                    var message = output.Result?.Message ?? string.Join("\r\n", (output.Errors ?? new System.Collections.Generic.List<Validation.ValidationError>()).Select(a => a.ErrorMessage));
                    // Example: for inputs A, B and C where B fails, the result has ids [idA],
                    // MetaData ["【A】"], State Error and B's message, and C is never saved.
                    return new BillBatchHandleResult { BillNumberid = ids, MetaData = codes, Message = message, State = BillHandleState.Error };
                }
                ids.Add(output.Result.BillNumberid);
                codes.Add(string.Format("【{0}】", billCode(input)));
                // Each bill is logged right after its save, so a later failure leaves the earlier
                // logs in place. Both the numeric bill type and its table come from
                // billType(input).
                BusinessLog.BillOperationLogHandler.RecordBillOperationLog(output.Result.BillNumberid, (int)billType(input), BillTypeOfTable.GetIndexTable(billType(input)), true, type);
            }
            // On success Message is empty and MetaData is the list of bracketed codes in save
            // order, for example ["【A】","【B】"].
            return new BillBatchHandleResult { BillNumberid = ids, MetaData = codes, Message = "", State = BillHandleState.Success };
        }

        /// <summary>
        /// 操作日志
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="dealbid"></param>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="ntotalmoney"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid, int did, decimal ntotalmoney, Logger.BillOperationLog.BillOperationType type, bool draft)
        {
            using (var dbFact = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The logger action is resolved under the name BillOperationLogExecute, and the
                // same name is passed to IsWrite. If the action is missing or IsWrite returns
                // false, nothing is written.
                var DbContextAction = TelriDor.Web.FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                //判断开关
                if (DbContextAction != null && DbContextAction.IsWrite("BillOperationLogExecute"))
                {
                    // operateeid comes from the current session's EID rather than the eid
                    // argument, so the row records both the bill's employee and the user who
                    // performed the operation.
                    HashObject param = new HashObject();
                    param.Add("billnumberid", BillNumberID);
                    param.Add("billtype", BillType);
                    param.Add("billcode", BillCode);
                    param.Add("billdate", BillDate);
                    param.Add("dealbid", dealbid);
                    param.Add("bid", bid);
                    param.Add("eid", eid);
                    param.Add("did", did);
                    param.Add("ntotalmoney", ntotalmoney);
                    param.Add("operationtype", type);
                    param.Add("operateeid", SessionManager.EID);
                    param.Add("draft", draft);
                    param.Add("ip", GetIP());
                    LogWrite.BillOperation(param);
                }
            }
        }
        /// <summary>  
        /// 获取当前操作人的IP  
        /// </summary>  
        /// <returns></returns>  
        private string GetIP()
        {
            if (HttpContext.Current == null)
                return string.Empty;
            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null)
                return string.Empty;

            // The sources are tried in order: the X-Forwarded-For server variable, then
            // REMOTE_ADDR, then UserHostAddress. The first non-empty value is the one validated.
            string sIPAddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(sIPAddress))
            {
                sIPAddress = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(sIPAddress))
            {
                sIPAddress = Request.UserHostAddress;
            }
            string sIP = "127.0.0.1";
            string IPREGEX = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            // A value that fails the pattern, or no value at all, falls back to 127.0.0.1.
            if (!string.IsNullOrEmpty(sIPAddress) && Regex.IsMatch(sIPAddress, IPREGEX))
            {
                return sIPAddress;
            }
            return sIP;
        }

        /// <summary>
        /// Builds the login user from the session's additional values. No values give an empty
        /// entity, and a system login (issys = 1) gets only SID. Any other login gets UserID from
        /// eid, plus DID and SID, each defaulting to 0 when absent.
        /// </summary>
        public LoginUserInfoEntity getLoginInfo()
        {
            IHashObject loginInfos = session.Additional();

            if (loginInfos.Count() <= 0)
            {
                return new LoginUserInfoEntity();
            }

            LoginUserInfoEntity loginUser = new LoginUserInfoEntity();
            if (loginInfos.GetValue<int>("issys", 0) == 1)
            {
                loginUser.SID = loginInfos.GetValue<int>("sid", 0);
                return loginUser;
            }

            return new LoginUserInfoEntity()
            {
                UserID = loginInfos.GetValue<int>("eid", 0),
                DID = loginInfos.GetValue<int>("did", 0),
                SID = loginInfos.GetValue<int>("sid", 0)
            };
        }

        /// <summary>
        /// 获取本位币
        /// </summary>
        /// <returns></returns>
        public IHashObject GetBaseCurrency()
        {
            // Reads the first row of Ac_Currency whose Sysrow is 1, with its cid and rate. The
            // context is disposed as soon as the row is read.
            string sql_Cid = @"SELECT cid,rate FROM Ac_Currency WHERE Sysrow=1";
            using (var conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return conn.SelectFirstRow(sql_Cid);
            }
        }


        #region 数值处理

        /// <summary>
        /// 数值处理
        /// </summary>
        /// <param name="number"></param>
        /// <param name="digitType"></param> 
        protected decimal? RountDigit(decimal? number, DigitType digitType)
        {
            // A null number stays null; any other value goes through the non-nullable overload
            // below.
            if (!number.HasValue) return default(decimal?);
            return RountDigit(Convert.ToDecimal(number), digitType);
        }

        /// <summary>
        /// 数值处理
        /// </summary>
        /// <param name="number"></param>
        /// <param name="digitType"></param>  
        protected decimal RountDigit(decimal number, DigitType digitType)
        {
            // digitConfig may be null if GetDigitConfig returned null during Initialize. In that
            // case an empty HashObject stands in, and every listed case uses its default of 8
            // digits.
            digitConfig = digitConfig ?? new HashObject();
            int digit = 0;
            switch (digitType)
            {
                case DigitType.Qty:
                    digit = digitConfig.GetValue<int>("qty", 8);
                    break;
                case DigitType.Discount:
                    digit = digitConfig.GetValue<int>("discount", 8);
                    break;
                case DigitType.ExchangeRate:
                    digit = digitConfig.GetValue<int>("exchangerate", 8);
                    break;
                case DigitType.Percentage:
                    digit = digitConfig.GetValue<int>("percentage", 8);
                    break;
                case DigitType.Price:
                    digit = digitConfig.GetValue<int>("price", 8);
                    break;
                case DigitType.Tax:
                    digit = digitConfig.GetValue<int>("tax", 8);
                    break;
                case DigitType.Total:
                    digit = digitConfig.GetValue<int>("total", 8);
                    break;
                case DigitType.TranslateRate:
                    digit = digitConfig.GetValue<int>("translaterate", 8);
                    break;
                // An unlisted DigitType leaves digit at 0, so the value is rounded to a whole
                // number.
                default:
                    break;
            }

            // AwayFromZero rounds midpoints outward. With 2 digits, 1.005 becomes 1.01 and -1.005
            // becomes -1.01; with 0 digits, 2.5 becomes 3.
            return Math.Round(number, digit, MidpointRounding.AwayFromZero);
        }
        #endregion

        /// <summary>
        /// 单据明细自定义字段绑定: one row's user-defined fields from the bill's user-defined rows,
        /// through the bill public service's provider
        /// </summary>
        protected void SetUserDefineDetailsDataBinder<T>(System.Collections.Generic.IList<TelriDor.Web.BillPublicService.UserDefine.BillUserDefineEntity> getUserDefineEntity, T detailBillEntity)
            where T : IBillUserDefineDetailsAgreeOn
        {
            // A new provider is created for each call.
            new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider().SetUserDefineDetailsDataBinder(getUserDefineEntity, detailBillEntity);
        }
    }
}
