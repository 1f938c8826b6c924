/*
 * Serves the request-bill search page. Initialize fills Context with date defaults, permission
 * flags, grid-type switches and data providers for the bill list and its related grids, all keyed
 * on pageParams. The WebMethods behind the page each open their own database context from
 * IDbContextFactory and mostly run one stored procedure per action: comment edit, stopping or
 * releasing whole bills or single lines, batch delete, batch audit and an existence check. The
 * stop and release methods report outcomes as strings: a message for known procedure return codes,
 * the exception text on failure, and an empty string otherwise. Only doDel wraps its work in a
 * transaction. GetIP supplies the client address passed to the stop procedures.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Web;

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.UI.ReportCommon.PageParam;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.CoreModules.UI.Sale.SaleBill.Config;
using BillOutput = TelriDor.Web.ReportModules.Common.Dtos.BillOutput;
using BillTypeIdDto = TelriDor.Web.ReportModules.Common.Dtos.BillTypeIdDto;

namespace TelriDor.Web.ReportModules.RequestList
{
    public class RequestListQuery : ReportBaseController<RequestListQueryPara>, IGridConfigColumns
    {
        public override void Initialize()
        {
            // The base runs before any key is set here, so a value written below wins over one the
            // base wrote under the same key.
            base.Initialize();

            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;


            Context["PrintButton"] = LimitSetting.LIMIT_BUY_REQUEST_SEARCH_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_REQUEST_SEARCH_EXPORT;
            // True for the ST and ST_YST grid types; taxgridtype on the next line is true for YST
            // and ST_YST. HasTax and HasDiscount below repeat the same tests.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            // With the cost-price permission the value is empty, otherwise the mask "****"; the
            // sale-price line follows the same rule.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            Context["import"] = LimitSetting.LIMIT_BILL_BATCH_EXPORT;
            // The currency list is only queried when foreign currency is on; otherwise
            // CurrencyList is null, so the page must cope with a null list.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["HasTax"] = UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST;
            // The currency tax and discount flags need both foreign currency and a matching grid
            // type; for example YST without foreign currency gives HasTax true but HasCTax false.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == (int)Gridtype.YST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == (int)Gridtype.ST || UserConfigSetting.Gridtype == (int)Gridtype.ST_YST);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["BatchAuditVisible"] = LimitSetting.LIMIT_BILLBACTHREVIEW;
            // The same value IsBillExist maps to Bill_RequestIndex.
            Context["billtype"] = 204;
            // The providers are built once here from the current pageParams; the four detail
            // providers below all share its BillNumberID.
            Context["DataSource"] = new RequestListQueryDataProvider(pageParams);
            Context["RequestDataSource"] = new RequestListQueryDetailProvider(new InfoParam { BillNumberID = pageParams.BillNumberID });
            Context["AskPriceDataSource"] = new AskPriceInfoProvider(new InfoParam { BillNumberID = pageParams.BillNumberID });
            Context["OrderDataSource"] = new OrderInfoProvider(new InfoParam { BillNumberID = pageParams.BillNumberID });
            Context["ReachDataSource"] = new ReachInfoProvider(new InfoParam { BillNumberID = pageParams.BillNumberID });
            Context["isDelete"] = LimitSetting.LIMIT_BUY_REQUEST_DELETE;
            Context["isStop"] = LimitSetting.LIMIT_BUY_REQUEST_STOP;
            // Line-level stopping reuses the whole-bill stop permission.
            Context["isStopDetails"] = LimitSetting.LIMIT_BUY_REQUEST_STOP;
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
        }

        /// <summary>
        /// Returns non-deleted currencies with the highest sysrow first. A synthetic row with cid 0
        /// and the name "所有币种" is put at index 0 as the all-currencies choice; that row carries no
        /// rate.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var data = conn.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc");
                data.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return data;
            }
        }

        [WebMethod]
        public BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams BillInfo, int errorCount = 0)
        {
            // errorCount is passed through unchanged to the auditing provider, which produces the
            // whole result.
            return Resolve<IBillAuditingProvider>().BatchReverseAuditingBill(BillInfo, errorCount);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_BUY_REQUESTSEARCH", PageTitle = "请购单查询" };
        }

        [WebMethod]
        public BillOutput EditComment(long BillNumberID, int BillType, string Comment, string Explain)
        {
            var output = new BillOutput();
            // The try sits inside the using block, so the context is disposed on both the success
            // and the error path.
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var para = new SqlDbParameters();
                    para.Add("@BillNumberId", BillNumberID);
                    para.Add("@BillType", BillType);
                    para.Add("@Comment", Comment);
                    para.Add("@Explain", Explain);
                    var result = _conn.ExecuteReturnValueProcedure("Gp_UpdateRequestIndexComment", para);
                    // Only a procedure return value of exactly 1 counts as success; any other
                    // value, including 0, gives the failure message.
                    if (result == 1)
                    {

                        output.Result = true;
                        output.Message = "操作成功！";
                    }
                    else
                    {
                        output.Result = false;
                        output.Message = "操作失败！";
                    }

                }
                catch (Exception ex)
                {
                    // On an exception Result is false and Message stays unset; the error text goes
                    // only to the log.
                    output.Result = false;
                    Log.Log(LogLevel.Error, ex.Message, ex);

                }
                return output;
            }
        }

        [WebMethod]
        public string StopBill(List<int> BillNumberIDList, string Reason, int BillType)
        {
            // The ids go to the procedure as one comma-separated string, for example [5, 8, 13]
            // becomes "5,8,13". A null list throws here, outside the try, so it reaches the caller
            // as an exception, not as a message.
            string str_BillNumberIDList = string.Join<int>(",", BillNumberIDList);
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                try
                {
                    var para = new SqlDbParameters();
                    para.Add("@BillNumberIDs", str_BillNumberIDList);
                    para.Add("@BillType", BillType);
                    para.Add("@Reason", Reason);
                    para.Add("@OperatoreId", SessionManager.EID);
                    para.Add("@Ip", GetIP());
                    result = _conn.ExecuteReturnValueProcedure("Gp_StopRequestBill", para);
                    // Only codes 2 and 3 have messages; every other code, success included, yields
                    // an empty string, so callers treat empty as success.
                    switch (result)
                    {
                        case 2:
                            return "请购单已中止，不用再中止！";
                        case 3:
                            return "请购单已完成，不用再中止！";
                        default:
                            return "";
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are returned as their message text instead of being thrown, so a
                    // non-empty result is either a rule message or an error text.
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        public string FreeStopBill(List<int> BillNumberIDList, int BillType)
        {
            string str_BillNumberIDList = string.Join<int>(",", BillNumberIDList);
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                try
                {
                    var para = new SqlDbParameters();
                    para.Add("@BillNumberIDs", str_BillNumberIDList);
                    para.Add("@BillType", BillType);
                    para.Add("@OperatoreId", SessionManager.EID);
                    para.Add("@Ip", GetIP());
                    result = _conn.ExecuteReturnValueProcedure("Gp_FreeStopRequestBill", para);
                    // Codes 4 and 7 are the only mapped refusals; any other code returns an empty
                    // string.
                    switch (result)
                    {
                        case 4:
                            return "非已中止请购单，无法解除中止！";
                        case 7:
                            return "该请购单解除中止后会导致引用请购单的数量大于请购数量，不能解除中止！";
                        default:
                            return "";
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        public string StopDetails(int BillType, long BillNumberID, List<int> IDList, string Reason)
        {
            string str_ID = string.Join<int>(",", IDList);
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                // The parameters are built before the try, so only the procedure call itself is
                // guarded and turned into a message.
                var para = new SqlDbParameters();
                para.Add("@BillNumberID", BillNumberID);
                para.Add("@ID", str_ID);
                para.Add("@BillType", BillType);
                para.Add("@Reason", Reason);
                para.Add("@OperatoreId", SessionManager.EID);
                para.Add("@Ip", GetIP());
                try
                {
                    result = _conn.ExecuteReturnValueProcedure("Gp_StopRequestBillDetails", para);
                    // Code 3 also returns a non-empty message, so a caller that treats any text as
                    // a refusal will treat it as one too.
                    switch (result)
                    {
                        case 1:
                            return "已是中止请购单，不用再中止！";
                        case 2:
                            return "请购单已完成，不用再中止！";
                        case 3:
                            return "已中止明细！";
                        case 6:
                            return "这行商品已完成，不能中止！";
                        default:
                            return "";
                    }
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        [WebMethod]
        public string FreeStopBillDetails(int BillType, long BillNumberID, List<int> IDList)
        {
            string str_ID = string.Join<int>(",", IDList);
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                var para = new SqlDbParameters();
                para.Add("@BillNumberID", BillNumberID);
                para.Add("@ID", str_ID);
                para.Add("@BillType", BillType);
                para.Add("@OperatoreId", SessionManager.EID);
                para.Add("@Ip", GetIP());
                try
                {
                    result = _conn.ExecuteReturnValueProcedure("Gp_FreeStopRequestBillDetails", para);

                    // Return code 1 is the only refusal this procedure reports.
                    if (result == 1)
                    {
                        return "非已中止的明细，无法解除中止！";
                    }
                    else
                        return "";

                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        private string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress, each
            // only when the one before is null or empty.
            var result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }
            string regex = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(result) && System.Text.RegularExpressions.Regex.IsMatch(result, regex))
            {
                return result;
            }

            return "127.0.0.1";
        }

        [WebMethod]
        public bool IsBillExist(long billnumberid, int billtype)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                para.Add("@BillNumberID", billnumberid);
                para.Add("@BillType", billtype);
                var sql = string.Empty;
                // Both order bill types read Bill_OrderIndex; the BillType filter in the WHERE
                // clause keeps them apart.
                switch (billtype)
                {
                    case 34://购货入库单
                        sql = "SELECT COUNT(*) FROM Bill_BuyIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case 185://询价单
                        sql = "SELECT COUNT(*) FROM Bill_AskResponsePriceIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case (int)BillTypeEnums.BillTypeOrder://采购订单
                        sql = "SELECT COUNT(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case (int)BillTypeEnums.BillTypeOrderEmergent://紧急采购订单
                        sql = "SELECT COUNT(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;
                    case 204://请购单
                        sql = "SELECT COUNT(*) FROM Bill_RequestIndex WHERE BillNumberId = @BillNumberID AND BillType = @BillType  ";
                        break;

                }
                // Any count above zero means the bill exists.
                var executeresult = conn.ExecuteScalar<int>(sql, para);
                if (executeresult == 0)
                    return false;
                else
                    return true;
            }
        }

        [WebMethod]
        public List<string> doDel(List<int> billnumberids)
        {
            using (var _conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var billnumberidStr = string.Join<int>(",", billnumberids);
                // The transaction starts before the per-bill handling, so that handling and the
                // batch procedure are committed or rolled back together.
                _conn.BeginTransaction();
                try
                {
                    //删除单据，有一些单据业务处理，如果有报错，回滚
                    var billDeleteService = new BillDeleteService();
                    foreach (var item in billnumberids)
                    {
                        // Bills are handled one at a time before the batch procedure runs; an
                        // exception from any one bill aborts the whole batch.
                        billDeleteService.HandleRequestBillDel(item, _conn);
                    }

                    var para = new SqlDbParameters();
                    para.Add("@BillNumberIDs", billnumberidStr);
                    para.Add("@BillType", (int)BillTypeEnums.BillTypeRequest);
                    para.Add("@OperateEID", SessionManager.EID);
                    para.Add("@IP", BillOperationLogHandler.GetIP());
                    // Each row the procedure returns is one message string. The commit runs even
                    // when the list is not empty, so these messages go back to the caller
                    // alongside a committed delete.
                    var errorMessages = _conn.Query<string>("Gp_BatchDelRequestBill", para, _conn.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    _conn.Commit();
                    return errorMessages;
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back before rethrowing, so nothing from the batch is
                    // kept on any exception.
                    _conn.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    _conn.Rollback();
                    throw ex;
                }
            }

        }

        [WebMethod]
        public BacthAuditOutput doBacthAduitBill(List<BillTypeIdDto> dtos)
        {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var backAuditoutput = new BacthAuditOutput();
                var auditouts = new List<AuditOutput>();

                try
                {
                    var auditQuery = Resolve<ICommonBasInfoManger>();

                    foreach (var item in dtos)
                    {
                        // BillNumberId is converted to int here; a conversion failure falls into
                        // the catch below like any audit error.
                        AuditResult auditresult = auditQuery.BacthAduitBill(
                            Convert.ToInt32(item.BillNumberId), item.BillType, item.BillCode, conn);
                        if (auditresult.Issuccess)
                        {
                            // A successful result is counted only when its AuditType is
                            // "NoNeedAudit" or "WaitAudit"; a success with any other type is
                            // counted nowhere.
                            if (auditresult.AuditType == "NoNeedAudit")
                            {
                                backAuditoutput.NoNeedAuditCount += 1;
                            }
                            else if (auditresult.AuditType == "WaitAudit")
                            {
                                backAuditoutput.WaitAuditCount += 1;
                            }
                        }
                        else
                        {
                            // Each failed bill adds its own message, so ErrorCount equals the
                            // number of entries in AuditOutput.
                            var auditout = new AuditOutput();
                            backAuditoutput.ErrorCount += 1;
                            auditout.data = auditresult.Message;
                            auditouts.Add(auditout);
                        }
                    }
                    backAuditoutput.AuditOutput = auditouts;
                    return backAuditoutput;
                }
                catch (Exception)
                {
                    // Counts already gathered are kept. For example, with five bills where the
                    // first two pass as NoNeedAudit and the third throws, the result is
                    // NoNeedAuditCount 2, ErrorCount 1 and one generic message; the last two bills
                    // are never tried.
                    var auditout = new AuditOutput();
                    auditout.data = "单据数据存在错误，无法提交审核!";
                    backAuditoutput.ErrorCount += 1;
                    auditouts.Add(auditout);
                    backAuditoutput.AuditOutput = auditouts;
                    return backAuditoutput;
                }

            }
        }

    }
}
