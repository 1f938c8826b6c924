/*
 * Serves a report page for self-made dispatch bills and the AJAX web methods behind it. Initialize
 * puts data providers and permission and config flags into Context for the page. The web methods
 * batch-delete, audit, reverse-audit, stop and un-stop bills through stored procedures, and
 * generate downstream bills one source bill at a time. They also load a page of dispatch bills
 * with their detail rows and procedure flows. Each database method opens its own connection from
 * _getDbHelper inside a using block, joins the caller's bill IDs into one comma-separated string,
 * and passes the session operator and, where the procedure records it, the client address from
 * GetIP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DbType = System.Data.DbType;
using System.Dynamic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor.Web.ReportModules.Common.GenerateBillConditions;
using TelriDor.Web.ReportModules.Common.GenerateBillConditions.Dtos;
using JalviTec.ORM;
using Newtonsoft.Json;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDispatch
{
    /// <summary>
    /// Initialize passes pageParams, of the SelfMadeDispatchDetailPageParam type named here, to
    /// both data providers.
    /// </summary>
    public class SelfMadeDispatchDetail : ReportBaseController<SelfMadeDispatchDetailPageParam>
    {
        /// <summary>
        /// Assigned in the constructor and used only by AutoGeSelfMadePQSendBill to store the
        /// generation settings when the caller asks for a record.
        /// </summary>
        public IPublicAppService PublicAppService;
        /// <summary>
        /// Resolved when the field is initialized, before the constructor body runs; every data
        /// method calls Create on it in a using block, so each call gets its own connection and
        /// disposes it on return.
        /// </summary>
        private readonly IDbContextFactory _getDbHelper = IocInstance.Resolve<IDbContextFactory>();
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public SelfMadeDispatchDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        private static readonly object lockobj = new object();
        public override void Initialize()
        {
            base.Initialize();
            // Both providers get the same pageParams, so the main grid and the material grid are
            // filtered by the same page conditions.
            this.Context["DataSource"] = new SelfMadeDispatchDetailDataProvider(pageParams);
            this.Context["MaterialDataSource"] = new SelfMadeDispatchMateDataProvider(pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_SELFMADEDISPATCHDETAIL_EXPORT;
            this.Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            // True only when the user setting is on and Costing differs from 1; the "|| false"
            // does not change the result, and the valid-date and goods-number flags below follow
            // the same rule.
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && (UserConfigSetting.Costing != 1 || false);
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && (UserConfigSetting.Costing != 1 || false);
            this.Context["isPrint"] = LimitSetting.LIMIT_SELFMADEDISPATCHDETAIL_PRINT;
            this.Context["billtype"] = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
            //是否允许审核
            this.Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SELFMADEDISPATCH;
            //是否允许终止
            this.Context["isstopbill"] = LimitSetting.LIMIT_STOP_CANCELSTOP_SELFMADEDISPATCH;
            //是否允许删除
            this.Context["isdeletebill"] = LimitSetting.LIMIT_SELFMADEDISPATCH_BILL_DELETE;
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && (UserConfigSetting.Costing != 1 || false);
            // Users allowed to check procedure salary get an empty string; everyone else gets the
            // mask "****" for the page to show.
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
            //配置允许QC开启
            this.Context["allowselfmadeqc"] = UserConfigSetting.AllowSelfMadeQC;
            // 配置允许自制成品QC送检单设置---S3版本、使用了产品QC并设置了自制成品生成送检单权限时，才显示“生成自制成品QC送检单”操作按钮
            this.Context["ShowGenerateSelfMadePQSendBill"] = VersionInfo.IsS3Version() && UserConfigSetting.AllowSelfMadeQC && LimitSetting.LIMIT_SELFMADE_PQSEND_BILL;

        }
        public override ReportPageInfo GetPageInfo()
        {
            // PageID reuses the search-permission name that the report checks.
            return new ReportPageInfo { PageID = "LIMIT_SELFMADEDISPATCHDETAIL_SEARCH", PageTitle = "派工明细表" };
        }
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<string> DeleteBill(List<string> BillNumberIDList, int BillType)
        {
            // Bill IDs travel as one string, e.g. ["12","15"] becomes "12,15"; an empty list gives
            // an empty string.
            var billnumberids = string.Join(",", BillNumberIDList);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberIDs", billnumberids);
                    param.Add("@BillType", BillType);
                    param.Add("@OperateEID", SessionManager.EID);
                    param.Add("@IP", GetIP());
                    // Each returned string is one message row from the procedure; a logged
                    // exception returns null, so callers can tell a failure from an empty list.
                    return conn.Query<string>("Gp_BatchDelSelfMadeBill", param).ToList();
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }

            }
        }
        #region $生成跳转$
        [WebMethod]
        // 获取单据url地址
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Delegates to the shared selector service, so the URL for a bill type is built in one
            // place.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethod]
        public IHashObject GetBillnumberId(string billcode, int billtype)
        {
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                var param = new SqlDbParameters();
                param.Add("@billcode", billcode);
                param.Add("@billtype", billtype);
                // Only the table name is formatted into the SQL, and it is one of two fixed names:
                // the receive-bill type reads Bill_SelfMadeIndex and every other type reads
                // Bill_SelfMadeTicketIndex; code and type stay parameters.
                var table = billtype == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE ? "Bill_SelfMadeIndex" : "Bill_SelfMadeTicketIndex";
                var item = conn.SelectFirstRow(string.Format(@"select BillNumberID,BillType from {0} where BillCode=@billcode and BillType=@billtype", table), param);
                // A found row gets an extra "url" entry for the client to open the bill; when no
                // row matches, null is returned.
                if (item != null)
                {
                    item["url"] = SelectorUtilsService.GetLoadUrl(billtype);
                    return item;
                }
                return null;
            }
        }
        #endregion
        #region $生成领料派工单$
        /// <summary>
        /// 未启用FIFO生成单据
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="showtype"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject GenerateHandleData(List<int> ids, int showtype)
        {
            // Builds its result from GenerateHandle's tables and writes nothing to the database
            // itself.
            HashObject hash = new HashObject();
            var returnvalue = GenerateHandle(ids, showtype);
            // GenerateHandle returns null after a logged exception; the result is used only when
            // there are exactly two tables, the first holding successes and the second failures,
            // and any other count gives null.
            if (returnvalue == null || returnvalue.Length != 2)
            {
                return null;
            }

            hash["success"] = returnvalue[0];//成功的
            hash["error"] = returnvalue[1];//失败的
            return hash;
        }
        /// <summary>
        /// 启用FIFO生成单据（新版本的生成逻辑）
        /// 173815 派工单生成工序移交单，支持在工序派工单上手工先拆分，然后再生成工序移交单
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject GenerateBillData(List<HashObject> ids, int Billtype, int showtype = 0)
        {
            // Rows arrive one per detail line; they are grouped by billnumberid and the domain
            // service is called once per bill, using the first row of each group to carry the bill
            // code and the message.
            HashObject hash = new HashObject();
            var success_ids = new HashObjectList();
            var error_ids = new HashObjectList();
            // Stays null when showtype is not 0, so the service gets no detail-ID filter; when
            // showtype is 0 it is rebuilt for each bill before the call.
            List<int> con_ids = null;
            if (Billtype == (int)BillType.SELFMADE_TICKET_VCHTYPE)
            {
                // 派工单生成工序移交单
                foreach (var id in ids.GroupBy<HashObject, int>(t =>
                {
                    return t.GetValue<int>("billnumberid", 0);
                }).Select<IGrouping<int, HashObject>, HashObject>(x => x.First<HashObject>()))
                {
                    if (showtype == 0)
                    {
                        con_ids = ids.Where<HashObject>(t =>
                        {
                            return t.GetValue<int>("billnumberid") == id.GetValue<int>("billnumberid");
                        }).Select<HashObject, int>(t =>
                        {
                            return t.GetValue<int>("id");
                        }).ToList<int>();
                    }

                    // Generates a procedure handover ticket from this bill's selected lines,
                    // passing the session tenant; the outcome is sorted only by its Type.
                    var returncode = IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateTicketBill(id.GetValue("billnumberid", 0), SessionManager.EID, SessionManager.TenantId, true, con_ids, false);

                    if (returncode.Result.Type == MsgType.Success)
                    {
                        // The message is prefixed with the bill code in 【】 brackets so the client
                        // can tell which bill each line refers to.
                        id["message"] = "【" + id.GetValue<string>("billcode", "") + "】" + returncode.Result.Message;
                        success_ids.Add(id);
                    }
                    else
                    {
                        id["message"] = "【" + id.GetValue<string>("billcode", "") + "】" + returncode.Result.Message;
                        error_ids.Add(id);
                    }
                }
            }

            // 工序移交单生成领料单
            if (Billtype == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                // Same grouping and ID selection as the ticket branch, but each bill produces a
                // receive bill.
                foreach (var id in ids.GroupBy<HashObject, int>(t =>
                {
                    return t.GetValue<int>("billnumberid", 0);
                }).Select<IGrouping<int, HashObject>, HashObject>(x => x.First<HashObject>()))
                {
                    if (showtype == 0)
                    {
                        con_ids = ids.Where<HashObject>(t =>
                        {
                            return t.GetValue<int>("billnumberid") == id.GetValue<int>("billnumberid");
                        }).Select<HashObject, int>(t =>
                        {
                            return t.GetValue<int>("id");
                        }).ToList<int>();
                    }

                    // Unlike the ticket call, this one passes 0 in the tenant position.
                    var returncode = IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateReceiveBill(id.GetValue("billnumberid", 0), SessionManager.EID, 0, true, con_ids, false);



                    if (returncode.Result.Type == MsgType.Success)
                    {
                        id["message"] = "【" + id.GetValue<string>("billcode", "") + "】" + returncode.Result.Message;
                        success_ids.Add(id);
                    }
                    else
                    {
                        id["message"] = "【" + id.GetValue<string>("billcode", "") + "】" + returncode.Result.Message;
                        error_ids.Add(id);
                    }
                }
            }
            // Both keys are always present and may be empty lists; a Billtype that matches neither
            // branch returns two empty lists.
            hash["success"] = success_ids;//成功的
            hash["error"] = error_ids;//失败的
            return hash;

        }
        #endregion

        #region $ 状态更新 $
        /// <summary>
        /// Not exposed as a web method. It runs two statements in one batch on the dispatch bills
        /// of the given items: first it collects the IDs of their detail rows that are already
        /// stopped, then it stops every other row of those bills that is not in items. It returns
        /// the collected IDs, which RedoUpdateStatus needs to undo the change.
        /// </summary>
        public string UpdateStatus(List<HashObject> items)
        {
            var ids = "";
            var billnumberids = "";
            items.ForEach(v =>
            {
                // Each value gets a trailing comma that Trim removes later, e.g. items {id 3, bill
                // 9} and {id 4, bill 9} give ids "3,4" and billnumberids "9,9".
                ids += v.GetValue<string>("id", "") + ",";
                billnumberids += v.GetValue<string>("billnumberid", "") + ",";
            });
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                var param = new SqlDbParameters();
                param.Add("@billnumberids", billnumberids.Trim(','));
                param.Add("@ids", ids.Trim(','));
                param.Add("@otherids", string.Empty, DbType.String, ParameterDirection.Output);
                // FOR XML PATH joins the IDs as ",a,b" and STUFF drops the first comma; when no
                // row is stopped, the output stays null. The update's left join keeps only rows
                // absent from @ids.
                var sql = @"select @otherids=STUFF(( SELECT  ',' +convert(VARCHAR, db.id) from  Bill_SelfMadeDispatchBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a  where  isnull(db.isstop,0)>0 FOR XML PATH('')), 1, 1, '');
                        update db set IsStop=1 from  Bill_SelfMadeDispatchBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a left join f_split(@ids,',')fd on db.ID=fd.a where ISNULL(fd.a,0)=0 and isnull(db.isstop,0)=0";
                conn.Execute(sql, param);
                // The output parameter is read after Execute, so the collected IDs are available
                // only once the batch has run.
                return param.Get<string>("@otherids");
            }
        }


        /// <summary>
        /// Reverses UpdateStatus: it clears IsStop on rows of the same bills that are neither in
        /// items nor in otherids, so rows that were stopped before UpdateStatus stay stopped.
        /// Callers must pass the same items and the string UpdateStatus returned.
        /// </summary>
        public void RedoUpdateStatus(List<HashObject> items, string otherids)
        {
            var ids = "";
            var billnumberids = "";
            items.ForEach(v =>
            {
                ids += v.GetValue<string>("id", "") + ",";
                billnumberids += v.GetValue<string>("billnumberid", "") + ",";
            });
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                var param = new SqlDbParameters();
                param.Add("@billnumberids", billnumberids.Trim(','));
                param.Add("@ids", ids.Trim(','));
                param.Add("@otherids", otherids);
                var sql = @"update db set IsStop=0 from  Bill_SelfMadeDispatchBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a left join f_split(@ids,',')fd on db.ID=fd.a left join f_split(@otherids,',')fo on db.id=fo.a where ISNULL(fd.a,0)=0 and isnull(fo.a,0)=0
                    ";
                conn.Execute(sql, param);
            }
        }
        #endregion
        #region $ Private method $


        /// <summary>
        /// Turns the given dispatch detail IDs into handover bills through one procedure call, from
        /// the dispatch bill type to the handover bill type, with the operator and client IP for
        /// the audit trail.
        /// </summary>
        public DataTable[] GenerateHandle(List<int> ids, int showtype)
        {
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {

                    var param = new SqlDbParameters();
                    param.Add("@ids", string.Join(",", ids));
                    param.Add("@billtype", (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                    param.Add("@tobilltype", (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                    param.Add("@showtype", showtype);
                    param.Add("@OperatorID", SessionManager.EID);
                    param.Add("@ip", GetIP());
                    // Every result set of the procedure comes back as a DataTable;
                    // GenerateHandleData expects two of them.
                    return conn.ExecuteProcedureEx("GP_GenerateProc", param);
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return null;
                }

            }
        }
        /// <summary>
        /// 反审核单据-派工
        /// </summary>
        /// <param name="BillNumberIDList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            // Exceptions here are neither logged nor rethrown; the caller only sees null.
            var billnumberids = string.Join(",", BillNumberIDList);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberIDs", billnumberids);
                    param.Add("@BillType", BillType);
                    param.Add("@OperateEID", SessionManager.EID);
                    param.Add("@Ip", GetIP());
                    // The query runs on the connection's own transaction.
                    return conn.Query<string>("Gp_BatchReverseAudBill", param, conn.Transaction).ToList();
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        #endregion
        #region $ 审核单据 $
        [WebMethod]
        public List<string> BatchAuditingBills(List<string> BillNumberIDList, int BillType, int IfGenerateHandOverBill = 0)
        {

            // Forwards to BatchAuditingBill with the session user as EID.
            return this.BatchAuditingBill(BillNumberIDList, BillType, SessionManager.EID, IfGenerateHandOverBill);
        }

        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType, int EID, int IfGenerateHandOverBill)
        {
            var billnumberids = string.Join(",", BillNumberIDList);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberIDs", billnumberids);
                    // The audit time is the server's local clock, sent as a string in the current
                    // culture's format.
                    param.Add("@AuditTime", DateTime.Now.ToString());
                    param.Add("@BillType", BillType);
                    param.Add("@Auditor", SessionManager.EID);
                    param.Add("@Ip", GetIP());
                    // Each ResultMessage row names a bill in BillnumberId and carries its message
                    // in Error.
                    var resultMsg = conn.Query<ResultMessage>("Gp_BatchAuditeManufactureBill", param, conn.Transaction).ToList();
                    //业务处理——如果后台设置了审核时自动生成交接单
                    if (resultMsg.Count == 0)
                    {
                        if (IfGenerateHandOverBill == 1 || UserConfigSetting.AutoGenerateHandOverBill == 1)
                        {
                            foreach (var billnumberid in BillNumberIDList)
                            {
                                // IDs are parsed with long.Parse; a non-numeric ID throws after
                                // the audit has run, and the outer catch turns that into null.
                                IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(long.Parse(billnumberid), SessionManager.EID, SessionManager.TenantId, 2, false);
                            }
                        }
                    }
                    // When some bills have no message row and the caller did not ask for handover
                    // generation, a message packet is sent for each such bill; e.g. bills
                    // ["1","2","3"] with one row for "2" send packets for 1 and 3.
                    if (BillNumberIDList.Count() > resultMsg.Count)
                    {
                        if (IfGenerateHandOverBill == 0)
                        {
                            var ids = resultMsg.Select(s => s.BillnumberId).ToList();
                            var except_ids = BillNumberIDList.Except(ids).ToList();
                            var sendMessage = new SendMessage();
                            foreach (var except_id in except_ids)
                            {
                                sendMessage.PacketData(long.Parse(except_id), (int)TelriDor.Web.Models.BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                            }
                        }
                    }
                    // Only the message texts go back; an empty list means the procedure reported
                    // nothing.
                    return resultMsg.Select(s => s.Error).ToList();
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        #endregion
        #region $ 终止单据 $
        [WebMethod]
        public List<string> StopBill(List<string> BillNumberIDList, string Reason, int BillType, int ShowType)
        {
            var billnumberids = string.Join(",", BillNumberIDList);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberIDs", billnumberids);
                    param.Add("@BillType", BillType);
                    param.Add("@ShowType", ShowType);
                    // A null reason is sent as an empty string.
                    param.Add("@Reason", Reason.AsEmptyIfNull());
                    // Stop takes the caller's ShowType and reason but passes no operator or IP.
                    return conn.Query<string>("Gp_BatchStopProcBill", param).ToList();
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        #endregion
        #region $ 解除终止单据 $
        [WebMethod]
        public List<string> FreeStopBill(List<string> BillNumberIDList, int BillType, int ShowType)
        {
            var billnumberids = string.Join(",", BillNumberIDList);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberIDs", billnumberids);
                    param.Add("@BillType", BillType);
                    param.Add("@ShowType", ShowType);
                    // Releasing a stop takes the same bill list and ShowType as StopBill, with no
                    // reason.
                    return conn.Query<string>("Gp_BatchRevStopProcBill", param).ToList();
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        #endregion
        #region $私有方法$
        /// <summary>
        /// Returns an empty string when there is no HTTP context or request.
        /// </summary>
        private string GetIP()
        {
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }

            HttpRequest request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            // Looks in order at X-Forwarded-For, REMOTE_ADDR and UserHostAddress, keeping the
            // first non-empty value.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }
            // The whole value must be one dotted IPv4 address with each part in 0–255, so a
            // forwarded list of several addresses or an IPv6 value fails the match.
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(result) && Regex.IsMatch(result, pattern))
            {
                return result;
            }
            // Any value that is missing or fails the pattern is reported as 127.0.0.1.
            return "127.0.0.1";
        }
        #endregion

        #region 新的派工明细表
        /// <summary>
        /// 获取派工明细表记录
        /// </summary>
        /// <param name="EID">当前登录人ID</param>
        /// <param name="pageNo">页码</param>
        /// <param name="pageSize">行记录数量</param>
        /// <param name="pageParams">前端页面参数</param>
        /// <returns></returns>
        [WebMethod]
        public object GetSelfMadeDispatchBills(int EID, int pageNo, int pageSize, string pageParams)
        {
            // Page conditions arrive as a JSON string and are deserialized into the same parameter
            // type the page uses.
            var sp_params = JsonConvert.DeserializeObject<SelfMadeDispatchDetailPageParam>(pageParams);
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                //新逻辑使用该方法获取信息
                var param = new SqlDbParameters();

                // The first call, with ShowType 1, returns the index rows for the requested page
                // and size only.
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@StartDate", sp_params.StartDate.AsEmptyIfNull());
                param.Add("@EndDate", sp_params.EndDate.AsEmptyIfNull());
                param.Add("@BillCode", sp_params.BillCode.AsEmptyIfNull().Trim());
                param.Add("@WIDs", sp_params.WID.AsEmptyIfNull());
                param.Add("@EIDs", sp_params.EID.AsEmptyIfNull());
                param.Add("@PIDs", sp_params.PID.AsEmptyIfNull());
                param.Add("@PCIDs", sp_params.PCID.AsEmptyIfNull());
                param.Add("@BrandIDs", sp_params.BrandID.AsEmptyIfNull());
                param.Add("@AuditStatus", sp_params.AuditState);
                // Fixed "99" values are passed for the abort and done states, while the audit
                // state comes from the page.
                param.Add("@AbortStatus", "99");
                param.Add("@DoneStatus", "99");
                param.Add("@ProcedureIds", sp_params.ProcedureId);
                param.Add("@ProcedureStatus", sp_params.ProcedureStatus);
                param.Add("@orderbillcode", sp_params.OrderBillcode.AsEmptyIfNull().Trim());
                param.Add("@taskbillcode", sp_params.TaskBillcode.AsEmptyIfNull().Trim());
                param.Add("@DiyConditon", sp_params.DiyConditon);
                param.Add("@Comment", sp_params.Comment.AsEmptyIfNull());
                param.Add("@Explain", sp_params.Explain.AsEmptyIfNull());
                param.Add("@OrderBy", sp_params.OrderBy.AsEmptyIfNull());
                param.Add("@Makers", sp_params.Makers.AsEmptyIfNull());
                param.Add("@ShowType", 1);
                param.Add("@RedoState", sp_params.RedoState);
                param.Add("@ProcedureType", sp_params.ProcedureType);
                param.Add("@Filter", sp_params.Filter.AsEmptyIfNull().Trim());
                param.Add("@PageNo", pageNo);
                param.Add("@PageSize", pageSize);
                var borrowings = conn.Query<SelfMadeDispatchBillIndex_LoadBillDto>("Web_SearchDispatchBillList", param).ToList();
                // The detail and flow queries run only when the page holds at least one bill;
                // otherwise an empty list is returned.
                if (borrowings.Select(t => t.BillNumberID).ToList().Count > 0)
                {
                    param = new SqlDbParameters();
                    param.Add("@OperatorId", SessionManager.EID);
                    param.Add("@StartDate", sp_params.StartDate.AsEmptyIfNull());
                    param.Add("@EndDate", sp_params.EndDate.AsEmptyIfNull());
                    param.Add("@BillCode", sp_params.BillCode.AsEmptyIfNull().Trim());
                    param.Add("@WIDs", sp_params.WID.AsEmptyIfNull());
                    param.Add("@EIDs", sp_params.EID.AsEmptyIfNull());
                    param.Add("@PIDs", sp_params.PID.AsEmptyIfNull());
                    param.Add("@PCIDs", sp_params.PCID.AsEmptyIfNull());
                    param.Add("@BrandIDs", sp_params.BrandID.AsEmptyIfNull());
                    param.Add("@AuditStatus", "99");
                    param.Add("@AbortStatus", "99");
                    param.Add("@DoneStatus", "99");
                    param.Add("@ProcedureIds", sp_params.ProcedureId);
                    param.Add("@ProcedureStatus", sp_params.ProcedureStatus);
                    param.Add("@orderbillcode", sp_params.OrderBillcode.AsEmptyIfNull().Trim());
                    param.Add("@taskbillcode", sp_params.TaskBillcode.AsEmptyIfNull().Trim());
                    param.Add("@DiyConditon", sp_params.DiyConditon);
                    param.Add("@Comment", sp_params.Comment.AsEmptyIfNull());
                    param.Add("@Explain", sp_params.Explain.AsEmptyIfNull());
                    param.Add("@OrderBy", sp_params.OrderBy.AsEmptyIfNull());
                    // The second call, with ShowType 0, returns detail rows. It fixes the audit
                    // state to "99", adds the detail stop and done flags and the plan dates, and
                    // asks for page 1 with a page size of 99999999, so all matching details come
                    // back in one call.
                    param.Add("@ShowType", 0);
                    param.Add("@RedoState", sp_params.RedoState);
                    param.Add("@ProcedureType", sp_params.ProcedureType);
                    param.Add("@DetailStop", sp_params.DetailStop);
                    param.Add("@DetailDone", sp_params.DetailDone);
                    param.Add("@Filter", sp_params.Filter.AsEmptyIfNull().Trim());
                    param.Add("@PageNo", 1);
                    param.Add("@PlanStartDate", sp_params.PlanStartDate.AsEmptyIfNull());
                    param.Add("@PlanEndDate", sp_params.PlanEndDate.AsEmptyIfNull());
                    param.Add("@PageSize", 99999999);
                    // 先将明细查询出来再依据主表ID 进行分组显示
                    foreach (var item in conn.Query<SelfMadeDispatchBillDetail_LoadBillDto>("Web_SearchDispatchBillList", param))
                    {
                        // Each detail row is attached to its page bill by BillNumberID; rows for
                        // bills not on the current page are dropped.
                        var borrowing = borrowings.Find(t => t.BillNumberID == item.BillNumberID);
                        if (borrowing != null)
                        {
                            if (borrowing.Details == null)
                            {
                                borrowing.Details = new List<SelfMadeDispatchBillDetail_LoadBillDto>();
                            }
                            borrowing.Details.Add(item);
                        }
                    }

                    //查询流程信息
                    foreach (var p in borrowings)
                    {
                        // One flow query per bill on the page, keyed by its bill number ID and
                        // bill type.
                        p.ProcedureFlows = conn.Query<SelfMadeDispatchBillProcedureFlow_LoadBillDto>("[Web_SelfMadeDispatchProcedureFlowQuery]", new { billnumberid = p.BillNumberID, billtype = (int)p.BillType }).ToList();
                    }
                }

                // Bills with no matching detail rows are left out, so a page can return fewer
                // bills than pageSize.
                return borrowings.Where(t => t.Details != null && t.Details.Count > 0).ToList();
            }
        }
        #endregion


        #region $获取派工单移动端$
        [WebMethod]
        public object GetSelfMadeDispatchDetailToApp(int EID, int id, int billnumberID)
        {
            using (var conn = _getDbHelper.Create()) //数据库连接
            {
                var param = new SqlDbParameters();
                param.Add("@id", id);
                param.Add("@billnumberid", billnumberID);
                // Inner joins to the product, unit, department, employee and workshop tables mean
                // a bill missing any of these gets no row; the result is limited to one
                // procedure-flow row and one bill.
                var sql = @"select b.BillCode,a.pid,bp.FullName as PFullName,bp.UserCode as PUserCode,b.Comment
                            ,a.uid,pu.FullName as unit,b.DID,d.FullName as dfullname,b.EID, be.FullName as efullname
                            ,b.WID,bw.FullName as wfullname,a.relativeproductrowid,a.proceduretype,a.ishandoverrefer,b.ifaudit 
                            from Bill_SelfMadeDispatchBill_ProcedureFlow c 
                            inner join Bill_SelfMadeDispatchIndex b on c.billnumberid = b.BillNumberId
							inner join Bill_SelfMadeDispatchBill a  on a.billnumberid = b.BillNumberId
                            inner join bas_ptype bp on a.pid = bp.PID
                            inner join Bas_PType_Unit pu on a.uid = pu.uid
                            inner join Bas_Department d on b.DID = d.DID
                            inner join Bas_Employee be on b.EID = be.EID
                            inner join Bas_Workshop bw on b.wid = bw.wid
                             where c.id = @id and a.billnumberid = @billnumberid";

                return conn.QueryDataTable(sql, param);
            }
        
        }
        #endregion
        #region $自制成品派工单生成自制成品QC送检单$
        /// <summary>
        /// 自制成品派工单生成自制成品QC送检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGeSelfMadePQSendBill(GenSelfMadeDispatchBillInput input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            try
            {
                var dispatchSourceCollectType = CollectType.None;
                // GenScope is a comma list turned into combined flags: 0 adds BillColumn, 3 adds
                // Product and 4 adds ProductProcedure, e.g. "0,4" gives BillColumn |
                // ProductProcedure. Any other number or a non-numeric entry throws, and the catch
                // below reports it.
                foreach (var item in input.GenScope.Split(',').Select(a => Convert.ToInt32(a)))
                {
                    switch (item)
                    {
                        case 0:
                            dispatchSourceCollectType |= CollectType.BillColumn;
                            break;
                        case 3:
                            dispatchSourceCollectType |= CollectType.Product;
                            break;
                        case 4:
                            dispatchSourceCollectType |= CollectType.ProductProcedure;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException($"不存在的汇总规则值");
                    }
                }
                // GenType 0 makes one QC send bill per source line and any other value collects
                // them; GenBillIsPass 1 asks for automatic audit.
                result = IocInstance.Resolve<ISelfMadeDispatchAppService>()
                    .GenerateSelfMadePQSendBill(
                        new SelfMadeDispatchToSelfMadePQSendParams
                        {
                            EID = input.EID,
                            EFullName = input.EFullName,
                            CollectCount = input.GridCount,
                            CollectType = dispatchSourceCollectType,
                            DID = input.DID,
                            DFullName = input.DFullName,
                            GenBillType = input.GenType == 0 ? GenBillType.OneByOne : GenBillType.Collect,
                            IsAutoAudit = input.GenBillIsPass == 1,
                            UserId = SessionManager.EID,
                            UserName = SessionManager.UserName,
                            ShowType = input.ShowType,
                            Details = input.Details.Select(a => new SelfMadeDispatchToSelfMadePQSendDetail
                            {
                                BillNumberID = a.BillNumberID,
                                BillCode = a.BillCode,
                                ID = a.ID
                            }).ToList()
                        });
                // The settings are recorded only after generation has succeeded, tagged with the
                // self-made QC bill type.
                if (input.Record)
                {
                    var inputHash = input.ToHashObject();
                    inputHash["billtype"] = BillType.MnfSelfMadeSelfQCBill;
                    this.PublicAppService.SetGenPQBillRecord(inputHash);
                }

                return result;
            }
            catch (Exception e)
            {
                // The failure is added to whatever result already holds, so an error while
                // recording comes after the generated outputs instead of replacing them.
                Log.Error(e.Message);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = e.Message });
                return result;

            }
        }


        #endregion
    }
}
