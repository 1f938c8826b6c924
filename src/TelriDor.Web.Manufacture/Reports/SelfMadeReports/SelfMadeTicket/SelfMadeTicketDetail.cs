/*
 * Serves the self-made ticket detail report page: its setup flags, batch delete, reverse-audit and
 * audit actions, the paged ticket list with its totals, and single-ticket detail lookups.
 * Initialize fills Context with permission and configuration flags, including the ExistsAudit
 * result, for the page to read. The WebMethod handlers are called independently. Each one opens
 * its own database context from the IoC container and disposes it before returning. The list and
 * sum handlers deserialize the same JSON page parameters and apply similar date, employee and
 * workshop filters, scoped to the operator in the session. The batch handlers return null instead
 * of throwing when any exception occurs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTicket
{
    /// <summary>
    /// Report controller for ticket details, typed on SelfMadeTicketDetailParam; the base report
    /// controller supplies pageParams, Context and Resolve.
    /// </summary>
    public class SelfMadeTicketDetail : ReportBaseController<SelfMadeTicketDetailParam>
    {
        /// <summary>
        /// Runs the base setup first, then stores flags that the page reads by key from Context;
        /// the key spellings must match what the page expects.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The report grid gets a data provider built over this page's parameters.
            Context["DataSource"] = new SelfMadeTicketDetailDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_SELFMADETICKETDETAIL_EXPORT;
            Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            // The produce-date, valid-date and goods-number flags are each forced off whenever
            // Costing equals 1, whatever the feature setting says.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && UserConfigSetting.Costing != 1;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && UserConfigSetting.Costing != 1;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADETICKETDETAIL_PRINT;
            Context["billtype"] = BillType.SELFMADE_TICKET_VCHTYPE;
            Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SELFMADETICKET;
            Context["isdeletebill"] = LimitSetting.LIMIT_SELFMADETICKET_BILL_DELETE;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.Costing != 1;
            // Procedure features need both the allowprocessfunction setting and an S3 version.
            Context["ifprocedure"] = UserConfigSetting.allowprocessfunction && VersionInfo.IsS3Version();
            // Operators without the procedure-salary limit get the literal mask "****" instead of
            // an empty string.
            Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY == true ? "" : "****";
            Context["ExistsAudit"] = ExistsAudit();
        }
        /// <summary>
        /// PageID is the limit key checked for viewing this page; PageTitle is the displayed report
        /// title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADETICKETDETAIL_BILL_VIEW",
                PageTitle = "工票明细表"
            };
        }
        #region 首先查看是否存在审核中的摄制工票
        /// <summary>
        /// Counts Sys_Auditing rows with BillType 709 and IsHistory 0, and returns true only when
        /// that count is zero. For example, three such rows give false.
        /// </summary>
        public bool ExistsAudit()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int count = dbContext.QueryFirstOrDefault<int>("select COUNT(*) from Sys_Auditing where BillType=709 and  IsHistory=0");
                return count > 0 ? false : true;
            }
        }
        #endregion
        #region 批量删除摄制工票
        /// <summary>
        /// Joins the IDs into one comma-separated string, so ["12","15"] becomes "12,15", and an
        /// empty list passes "". It then calls the batch-delete stored procedure with the bill
        /// type, session operator and client IP. The procedure's rows come back as strings.
        /// </summary>
        [WebMethod]
        public List<string> DeleteBill(List<string> BillNumberIDList, int BillType)
        {
            var joinList = string.Join(",", BillNumberIDList);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberIDs", joinList);
                    dbParams.Add("@BillType", BillType);
                    dbParams.Add("@OperateEID", SessionManager.EID);
                    dbParams.Add("@IP", GetIP());
                    // No transaction is passed here, so the procedure runs under whatever handling
                    // the context applies by default.
                    return dbContext.Query<string>("Gp_BatchDelSelfMadeBill", dbParams, null, true, null, CommandType.StoredProcedure).ToList();
                }
                catch (Exception)
                {
                    // Any failure yields null rather than a list, so callers must treat null
                    // separately from an empty result.
                    return null;
                }
            }
        }
        #endregion

        #region 批量反审核
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            var joinList = string.Join(",", BillNumberIDList);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberIDs", joinList);
                    dbParams.Add("@BillType", BillType);
                    dbParams.Add("@OperateEID", SessionManager.EID);
                    dbParams.Add("@Ip", GetIP());
                    var result = dbContext.Query<string>("Gp_BatchReverseAudBill", dbParams, dbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    return result;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion

        #region 获取跳转页面
        /// <summary>
        /// Looks up the page URL to open for a bill type; it is a direct pass-through to the
        /// selector service.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            var Bllists = SelectorUtilsService.GetLoadUrl(billtype);
            return Bllists;
        }
        #endregion

        #region 调用批量审核方法
        /// <summary>
        /// Audits each bill in turn and collects failure messages. Bills already at IfAudit 1 get a
        /// message and are skipped. The others have their details and user-defined fields loaded,
        /// are verified, saved, and then audited. An empty list means no bill produced a message.
        /// An exception anywhere discards the messages gathered so far and returns null.
        /// </summary>
        [WebMethod]
        public List<string> BatchAuditingBill(List<SelfMadeTicketBillIndex_SaveDto> dtos)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                List<string> list = new List<string>();
                try
                {
                    ISelfMadeBillManager billmanage = Resolve<ISelfMadeBillManager>();
                    ISelfMadeBillAuditingManager manage = Resolve<ISelfMadeBillAuditingManager>();
                    foreach (var dto in dtos)
                    {
                        // Captures the incoming status before dto.IfAudit may be overwritten
                        // below, so the OriginalDraft check further down compares against the
                        // status the bill arrived with.
                        int ifaudit = dto.IfAudit;

                        if (ifaudit == 1)
                        {
                            list.Add("【" + dto.BillCode + "】审核失败，该单据已是审核状态！");
                        }
                        else
                        {
                            //0. 查询单身，加入列表
                            var details = dbContext.Query<SelfMadeTicketBillDetail_SaveDto>("[Web_SelfMadeTicketDetailsQuery]", new { dto.BillNumberID, dto.BillType }, null, true, null, CommandType.StoredProcedure).ToList();
                            for (var i = 0; i < details.Count; i++)
                            {
                                // Numbers the detail rows by position, so three rows get 0, 1 and
                                // 2.
                                details[i].__RowIndex = i;
                            }
                            dto.Details = details;
                            // Aliases UD1 to UD50 to BillDIY_UD names so the columns bind to the
                            // DTO's properties; this yields the default (null) when the bill has
                            // no user-defined head row.
                            var udi = dbContext.QueryFirstOrDefault<UserDefineBillIndexDto>("select BillNumberID,BillType,UD1 as BillDIY_UD1,UD2 as BillDIY_UD2,UD3 as BillDIY_UD3,UD4 as BillDIY_UD4,UD5 as BillDIY_UD5,UD6 as BillDIY_UD6,UD7 as BillDIY_UD7,UD8 as BillDIY_UD8,UD9 as BillDIY_UD9,\r\nUD10 as BillDIY_UD10,UD11 as BillDIY_UD11,UD12 as BillDIY_UD12,UD13 as BillDIY_UD13,UD14 as BillDIY_UD14,UD15 as BillDIY_UD15,UD16 as BillDIY_UD16,UD17 as BillDIY_UD17,UD18 as BillDIY_UD18,UD19 as BillDIY_UD19,UD20 as BillDIY_UD20,UD21 as BillDIY_UD21,UD22 as BillDIY_UD22,UD23 as BillDIY_UD23,\r\nUD24 as BillDIY_UD24,UD25 as BillDIY_UD25,UD26 as BillDIY_UD26,UD27 as BillDIY_UD27,UD28 as BillDIY_UD28,UD29 as BillDIY_UD29,UD30 as BillDIY_UD30,UD31 as BillDIY_UD31,UD32 as BillDIY_UD32,UD33 as BillDIY_UD33,UD34 as BillDIY_UD34,UD35 as BillDIY_UD35,UD36 as BillDIY_UD36,UD37 as BillDIY_UD37,\r\nUD38 as BillDIY_UD38,UD39 as BillDIY_UD39,UD40 as BillDIY_UD40,UD41 as BillDIY_UD41,UD42 as BillDIY_UD42,UD43 as BillDIY_UD43,UD44 as BillDIY_UD44,UD45 as BillDIY_UD45,UD46 as BillDIY_UD46,UD47 as BillDIY_UD47,UD48 as BillDIY_UD48,UD49 as BillDIY_UD49,UD50 as BillDIY_UD50 \r\nFROM Bill_SelfMadeTicketIndex_UserDefine WHERE billnumberid=@billnumberid and billtype=@billtype", new { dto.BillNumberID, dto.BillType });
                            dto.UserDefineIndex = udi;
                            // Detail-level user-defined rows; this may be an empty list when none
                            // exist.
                            var udd = dbContext.Query<UserDefineBillDetailDto>("select BillNumberID, BillType, UD1 as BillDIY_UD1, UD2 as BillDIY_UD2, UD3 as BillDIY_UD3, UD4 as BillDIY_UD4, UD5 as BillDIY_UD5, UD6 as BillDIY_UD6, UD7 as BillDIY_UD7, UD8 as BillDIY_UD8, UD9 as BillDIY_UD9,\r\nUD10 as BillDIY_UD10, UD11 as BillDIY_UD11, UD12 as BillDIY_UD12, UD13 as BillDIY_UD13, UD14 as BillDIY_UD14, UD15 as BillDIY_UD15, UD16 as BillDIY_UD16, UD17 as BillDIY_UD17, UD18 as BillDIY_UD18, UD19 as BillDIY_UD19, UD20 as BillDIY_UD20, UD21 as BillDIY_UD21, UD22 as BillDIY_UD22, UD23 as BillDIY_UD23,\r\nUD24 as BillDIY_UD24, UD25 as BillDIY_UD25, UD26 as BillDIY_UD26, UD27 as BillDIY_UD27, UD28 as BillDIY_UD28, UD29 as BillDIY_UD29, UD30 as BillDIY_UD30, UD31 as BillDIY_UD31, UD32 as BillDIY_UD32, UD33 as BillDIY_UD33, UD34 as BillDIY_UD34, UD35 as BillDIY_UD35, UD36 as BillDIY_UD36, UD37 as BillDIY_UD37,\r\nUD38 as BillDIY_UD38, UD39 as BillDIY_UD39, UD40 as BillDIY_UD40, UD41 as BillDIY_UD41, UD42 as BillDIY_UD42, UD43 as BillDIY_UD43, UD44 as BillDIY_UD44, UD45 as BillDIY_UD45, UD46 as BillDIY_UD46, UD47 as BillDIY_UD47, UD48 as BillDIY_UD48, UD49 as BillDIY_UD49, UD50 as BillDIY_UD50\r\nFROM Bill_SelfMadeTicketBill_UserDefine WHERE billnumberid = @billnumberid and billtype = @billtype", new { dto.BillNumberID, dto.BillType }, null, true).ToList();
                            dto.UserDefineDetail = udd;
                            // Mapper handed to SaveWithNull below; it wraps this same dto
                            // reference, which the steps before the save still modify.
                            DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto> db = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillType.SELFMADE_TICKET_VCHTYPE);
                            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
                            // A mapper configuration is built per bill to turn the dto into
                            // AuditingReasonParams. The detail and user-defined maps let nested
                            // collections convert along with the head.
                            var vm = new MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<SelfMadeTicketBillIndex_SaveDto, AuditingReasonParams>();
                                configExpression.CreateMap<SelfMadeTicketBillDetail_SaveDto, AuditingReasonDetailsParams>();
                                configExpression.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                                configExpression.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                            }).CreateMapper().Map<AuditingReasonParams>(dto);

                            var result = billAuditingProvider.Verify(vm);
                            // The bill is marked audited, with time and auditor, only when neither
                            // the account-holding-period check nor the auditing-period check is
                            // flagged. Otherwise its audit fields stay as loaded.
                            if (!result.Result(AuditingResult.IfAccountHoldingPeriodVerify) && !result.Result(AuditingResult.IfAuditingPeriodVerify))
                            {
                                dto.IfAudit = (int)IfAuditStatus.AuditedPass;
                                dto.IfAuditTrue = (int)IfAuditStatus.AuditedPass;
                                dto.AuditTime = DateTime.Now;
                                dto.Auditor = SessionManager.EID;
                            }
                            // A TenantId of 0 falls back to the session tenant before saving.
                            if (dto.TenantId == 0)
                            {
                                dto.TenantId = SessionManager.TenantId;
                            }
                            dto.CurrentEID = SessionManager.EID;
                            // The save must succeed before Auditing runs. Only an OK result goes
                            // on to the audit manager. An error result, validation errors, or a
                            // OriginalDraft status on a bill that was not OriginalDraft each add one message
                            // and skip auditing.
                            var output = billmanage.SaveWithNull(db);
                            if (output.Result != null && output.Result.Type == MsgType.WithOk)
                            {
                                if (dto.TenantId == 0)
                                {
                                    dto.TenantId = SessionManager.TenantId;
                                }
                                dto.CurrentEID = SessionManager.EID;
                                // A fresh mapper over the same dto is used for the audit call
                                // after a successful save.
                                DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto> mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillType.SELFMADE_TICKET_VCHTYPE);
                                var auditingOutput = manage.Auditing(mapper);
                                // Only the first audit error is reported, and without the
                                // bill-code prefix the other messages carry.
                                if (auditingOutput.Errors != null && auditingOutput.Errors.Count > 0)
                                {
                                    list.Add(auditingOutput.Errors[0].ErrorMessage);
                                }
                            }
                            else if (output.Result != null && output.Result.Type == MsgType.WithError)
                            {
                                list.Add("【" + dto.BillCode + "】审核失败！" + output.Result.Message);
                            }
                            else if (output.Errors != null && output.Errors.Count > 0)
                            {
                                list.Add("【" + dto.BillCode + "】审核失败！" + output.Errors[0].ErrorMessage);
                            }
                            else if (output.Result != null && output.Result.AuditStatu == IfAuditStatus.OriginalDraft && ifaudit != (int)IfAuditStatus.OriginalDraft)
                            {
                                string comment = ifaudit == (int)IfAuditStatus.NoNeedAudit ? "已是无需审核状态！" : "已是审核中状态";
                                list.Add("【" + dto.BillCode + "】审核失败！" + comment);
                            }
                        }
                    }
                    return list;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion

        #region 获取IP
        private string GetIP()
        {
            if (HttpContext.Current == null)
                return string.Empty;
            var request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;
            string userIP = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(userIP))
                userIP = request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(userIP))
                userIP = request.UserHostAddress;
            // Each octet alternative accepts 200-249, 250-255, or 0-199 with optional leading
            // digits. The ^ and $ anchors reject any extra text.
            var userIpFilter = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(userIP) && Regex.IsMatch(userIP, userIpFilter))
                return userIP;
            return "127.0.0.1";
        }
        #endregion

        #region 查询操作员可操作的区域/货位
        /// <summary>
        /// Returns one row for the employee with comma lists of workshop WIDs and names. FOR XML
        /// PATH concatenates ",3,7" and STUFF drops the leading comma to give "3,7".
        /// </summary>
        [WebMethod]
        public IHashObject GetOperateWtype(int EID)
        {
            string sql = (@"select usercode,fullname,eid,STUFF((select ','+convert(nvarchar,WID) from Bas_Workshop w where eid=@eid for xml path('')),1,1,'') as wids,STUFF((select ','+fullname from Bas_Workshop w where eid=@eid for xml path('')),1,1,'') as wfullname  from bas_employee where eid=@eid");
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@eid", EID);
                var result = dbContext.SelectFirstRow(sql, dbParams);
                return result;
            }
        }
        #endregion

        #region 摄制工票列表合计
        /// <summary>
        /// Totals salary, quantity and hour columns for the list's date range and employee and
        /// workshop selections. Only IfAudit values 1 and 4 are included. The row scope comes from
        /// the session operator's EID.
        /// </summary>
        [WebMethod]
        public IHashObject GetSelfmadeTicketSum(int EID, string pageParams)
        {
            var queryParams = JsonConvert.DeserializeObject<SelfMadeTicketDetailParam>(pageParams);
            // The employee and workshop joins match by type-ID prefix, so listing a parent type's
            // ID also keeps rows of its descendants. A null or empty list disables that filter.
            // DISTINCT tb.* collapses duplicate detail rows produced by these fan-out joins before
            // they are summed.
            string sql = (@"
            select SUM(SumSalaryNum) jjsalary,
            SUM(sumsalaryhor) jssalary,
            SUM(MQty) mqty,
            SUM(mqualifiedqty) mqualifiedqty,
            SUM(mconcessionqty) mconcessionqty,
            SUM(MReportQty) mreportqty,
            SUM(reporthour) reporthour 
            from
            (select distinct tb.*
            From Bill_SelfMadeTicketIndex t 
            inner join Bill_SelfMadeTicketBill tb on t.BillNumberId=tb.BillNumberId and t.BillType=tb.BillType
            inner join Bas_Ptype p on tb.pid = p.pid
            left join F_EType_Line(@eid) e  on tb.EID=e.EID 
            left join Bas_Employee eall on e.Typeid like eall.Typeid+'%' 
            left join f_split(@eids,',')fe on eall.EID=fe.a 
            left join F_GetManDetailWType(@eid) w on tb.WID=w.WID 
            left join Bas_Workshop wall on w.TypeId like wall.TypeID+'%' 
            left join f_split(@wids,',')fw on wall.WID=fw.a
            where t.BillDate>=CONVERT(nvarchar,@startdate,23) and t.BillDate<=CONVERT(nvarchar,@enddate,23) 
            and (ISNULL(@eids,'')='' or ISNULL(fe.a,'')!='') 
            and (ISNULL(@wids,'')='' or ISNULL(fw.a,'')!='') and t.IfAudit in (1,4) ");
            // The text filter clause is added only when a filter is given; it matches the bill
            // code, product name or product code.
            if (!string.IsNullOrEmpty(queryParams.Filter))
            {
                sql += " and (t.BillCode like '%'+@filter+'%' or p.FullName like '%'+@filter+'%' or p.UserCode like '%'+@filter+'%' ) ";
            }
            // Closes the derived table; its alias is needed for the outer SUMs to parse.
            sql += " ) t ";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@eid", SessionManager.EID);
                dbParams.Add("@startdate", queryParams.StartDate);
                dbParams.Add("@enddate", queryParams.EndDate);
                dbParams.Add("@eids", queryParams.ProEid);
                dbParams.Add("@wids", queryParams.WIDS);
                // A null filter becomes "" and surrounding spaces are trimmed before the LIKE
                // match.
                dbParams.Add("@filter", queryParams.Filter.AsEmptyIfNull().Trim());
                var result = dbContext.SelectFirstRow(sql, dbParams);
                return result;
            }
        }
        #endregion
        #region 摄制工票列表
        /// <summary>
        /// Returns one page of ticket rows grouped by product, source bill and ticket, with
        /// employee names joined by commas. ROW_NUMBER orders rows by bill date, then bill code,
        /// both descending. Page 3 with size 20 keeps rows 41 to 60.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetSelfMadeTicketList(int EID, int pageNo, int pageSize, string pageParams)
        {
            var queryParams = JsonConvert.DeserializeObject<SelfMadeTicketDetailParam>(pageParams);
            SqlDbParameters parameters = new SqlDbParameters();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@eids", queryParams.EIDS);
                parameters.Add("@wids", queryParams.WIDS);
                parameters.Add("@pids", queryParams.PIDS);
                parameters.Add("@startdate", queryParams.StartDate);
                parameters.Add("@enddate", queryParams.EndDate);
                // Fixed at empty, so the maker-employee filter in the query never excludes rows.
                parameters.Add("@seids", "");
                parameters.Add("@procedureids", queryParams.ProcedureIdS);
                // A null or empty value, or "1,2,3", disables the filter. Otherwise a row is
                // dropped when its dispatch or handover procedure type is listed, with a missing
                // type counted as 1. For example, "2" drops rows tied to type-2 procedures.
                parameters.Add("@ProcedureType", queryParams.ProcedureType);
                parameters.Add("@billcode", queryParams.BillCode);
                parameters.Add("@pricingtype", queryParams.PricingType);
                // "0" keeps IfAudit other than 1, "1" keeps only IfAudit 1, and empty or "0,1"
                // keeps all rows.
                parameters.Add("@auditstate", queryParams.AuditState);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull().Trim());
                parameters.Add("@PageNo", pageNo);
                parameters.Add("@PageSize", pageSize);
                // The innermost query filters detail rows and builds the type labels. The middle
                // query groups them and joins employee names via STUFF/FOR XML. The outer query
                // numbers the rows and cuts out the requested page.
                string sql = (@"select t.*,dbo.F_AuditStatusToText(t.IfAudit) as billstate from (
                        select *,ROW_NUMBER() over(order by r.billdate desc,r.billcode desc) as r from (
                        select min(ID) as ID,PID,UserCode,FullName,FromBillNumberID,FromBillType,FromBillID,BillCode,BillDate,BillNumberID,maker,sum(sumsalary) as sumsalary,sum(mreportqty) as mreportqty,
                        (SELECT STUFF((select ','+convert(nvarchar,w.fullname) from 
	                        (SELECT DISTINCT a.EID,b.fullname FROM Bill_SelfMadeTicketBill a 
	                        inner join bas_employee b on a.eid = b.eid 
	                        where a.pid = r.pid and a.billnumberid = r.billnumberid and a.frombillid = r.frombillid and a.frombilltype = r.frombilltype and a.frombillnumberid = r.frombillnumberid) w 
                        for xml path('')),1,1,'')) as efullname,ifaudit,max(proceduretypestr) as proceduretypestr,procedurename
                        From  
                        (select distinct tb.ID,BillCode,convert(nvarchar(200),BillDate,23) BillDate,t.BillNumberId,tb.PID,tb.frombillnumberid,tb.frombilltype,tb.frombillid,tb.procedureid,p.UserCode,p.FullName,mreportqty,sumsalary,t.maker,u.FullName as ufullname,
                        ee.fullname as efullname,case when db.ProcedureType=2 OR hb.ProcedureType=2 then '严' when db.ProcedureType=3 OR hb.ProcedureType=3 then '非严' else '' end as proceduretypestr,
                        t.IfAudit,pd.FullName as procedurename
                        from Bill_SelfMadeTicketIndex t 
                        inner join Bill_SelfMadeTicketBill tb on t.BillNumberId=tb.BillNumberId 
                        inner join Bas_PType p on tb.PID=p.PID 
                        inner join F_EType_Line(@eid) e on tb.EID=e.EID 
                        left join Bas_Employee eall on e.Typeid like eall.Typeid+'%' 
                        left join f_split(@eids,',')fe on eall.EID=fe.a 
                        left join F_GetManDetailWType(@eid) w on tb.WID=w.WID 
                        left join Bas_Workshop wall on w.TypeId like wall.TypeID+'%' 
                        left join f_split(@wids,',')fw on wall.WID=fw.a 
                        left join Bas_PType_Unit u on tb.MUID=u.UId 
                        inner join F_GetManDetailPType(@eid) pp on tb.PID=pp.pid 
                        left join Bas_PType pall on pp.TypeId like pall.typeId+'%' 
                        left join f_split(@pids,',')fp on pall.PID=fp.a 
                        left join Bas_Procedure pd on tb.ProcedureID=pd.ProcedureID 
                        left join Bas_Procedure pdall on pd.Typeid like pdall.Typeid +'%' 
                        left join f_split(@procedureids,',')fpd on pdall.ProcedureID=fpd.a 
                        inner join F_EType_Line(@eid)se on t.EID=se.EID 
                        left join Bas_Employee seall on se.TypeID like seall.Typeid+'%' 
                        left join f_split(@seids,',')fse on seall.EID=fse.a 
                        left join Bill_SelfMadeDispatchBill db on tb.FromBillID=db.ID and tb.FromBillType = db.BillType
                        left join Bill_SelfMadeHandOverBill hb on tb.FromBillID=hb.ID and tb.FromBillType = hb.BillType
                        left join bas_employee ee on tb.eid=ee.eid
                        where 1=1 and t.BillDate>=CONVERT(nvarchar,@startdate,23) and t.BillDate<=CONVERT(nvarchar,@enddate,23) 
                        and (ISNULL(tb.WID,0) = 0 or tb.WID in (SELECT WID FROM F_GetManDetailWType(@eid)))
                        and (ISNULL(@eids,'')='' or ISNULL(fe.a,'')!='') 
                        and (ISNULL(@wids,'')='' or ISNULL(fw.a,'')!='') 
                        and (ISNULL(@pids,'')='' or ISNULL(fp.a,'')!='') 
                        and (ISNULL(@procedureids,'')='' or ISNULL(fpd.a,'')!='') 
                        and (ISNULL(@seids,'')='' or ISNULL(fse.a,'')!='') 
                        and (ISNULL(@billcode,'')='' or t.BillCode like '%'+@billcode+'%') and
                        (ISNULL(@pricingtype,'')='' or tb.PricingType in (select a from f_split(@pricingtype,','))) 
                        and (@auditstate='0' and t.IfAudit != 1 or @auditstate='1' and t.IfAudit=1 or ISNULL(@auditstate,'')='' or @auditstate='0,1') 
                        and (ISNULL(@filter,'')='' or t.BillCode like '%'+@filter+'%' or p.FullName like '%'+@filter+'%' or p.UserCode like '%'+@filter+'%') 
                        and (ISNULL(db.ProcedureType,1) not in (select a from f_split(@ProcedureType,',')) 
                        and ISNULL(hb.ProcedureType,1) not in (select a from f_split(@ProcedureType,',')) or isnull(@ProcedureType,'')='' or @ProcedureType='1,2,3')) r 
                        group by r.pid,UserCode,FullName,r.FromBillNumberID,r.FromBillType,r.FromBillID,r.BillCode,r.BillDate,r.BillNumberID,r.maker,r.ifaudit,r.procedurename ) r ) t
                        where t.r between (@PageNo-1)*@PageSize+1 and @PageNo*@PageSize");
                // Without the other-draft view limit, the "1=1" placeholder is replaced with
                // t.Maker=@eid. The list is then restricted to tickets made by the session
                // operator.
                if (!LimitSetting.LIMIT_OTHER_DRAFT_BILL_VIEW)
                {
                    sql = sql.Replace("1=1", "t.Maker=@eid");
                }
                return dbContext.Select(sql, parameters);
            }
        }
        #endregion
        #region 查询工票单头信息
        /// <summary>
        /// Loads a single ticket detail row with its head fields by detail ID. Pricing type 0 reads
        /// as piece-rate and anything else as time-rate. rwbillcode takes the first bill code found
        /// from the task order, then the dispatch, then the handover's dispatch, and is empty when
        /// none exists.
        /// </summary>
        [WebMethod]
        public IHashObject GetTicketDetail(int id)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@id", id);
                string headSql = @"select tb.id,ti.IfAudit,ti.billcode,ti.Comment,tb.Remarks,dbo.F_AuditStatusToText(ti.IfAudit) as billstate,tb.frombillnumberid,tb.frombilltype,tb.frombillid,tb.billnumberid,tb.procedureid, tb.ReportQty, tb.mqualifiedqty,tb.mconcessionqty,tb.Salary,tb.SumSalary,p.UserCode as pusercode,p.FullName as pfullname,e.FullName as efullname,pr.FullName as prfullname,case tb.pricingtype when 0 then '计件' else '计时' end as PricingType,case when ISNULL(si.BillNumberID,0)!=0 then si.BillCode when ISNULL(di.BillNumberId,0)!=0 then di.BillCode when ISNULL(hdi.BillNumberId,0)!=0 then hdi.BillCode else '' end as rwbillcode, 
                                        case when db.ProcedureType=2 or hb.ProcedureType=2 then '严' when db.ProcedureType=3 or hb.ProcedureType=3 then '非严' else '' end as proceduretype,ti.maker
                                        from Bill_SelfMadeTicketBill tb 
                                        inner join Bill_SelfMadeTicketIndex ti on tb.BillNumberId=ti.BillNumberId 
                                        left join Bill_SelfMadeTaskBill_Product tp on tb.FromBillID=tp.ID and tb.FromBillType=tp.BillType left join Bill_SelfMadeOrderIndex si on tp.BillNumberID=si.BillNumberID and tp.BillType=si.BillType
                                        left join bill_selfmadedispatchbill db on tb.FromBillID=db.ID and tb.FromBillType=db.BillType left join Bill_SelfMadeDispatchIndex di on db.BillNumberId=di.BillNumberId and db.BillType=di.BillType left join Bill_SelfMadeHandOverBill hb on tb.FromBillID=hb.ID and tb.FromBillType=hb.BillType left join Bill_SelfMadeDispatchBill hdb on hb.FromBillID=hdb.ID and hb.FromBillType=hdb.BillType left join Bill_SelfMadeDispatchIndex hdi on hdb.BillNumberId=hdi.BillNumberId left join Bas_PType p on tb.PID=p.PID
                                        left join Bas_Procedure pr on tb.ProcedureID=pr.ProcedureID left join Bas_Employee e on tb.EID=e.EID where tb.id=@id
                                        ";
                // Returns only the first row even though the joins could produce several.
                var head = dbContext.SelectFirstRow(headSql, dbParams);
                return head;
            }
        }
        #endregion
    }
}
