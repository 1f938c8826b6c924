/*
 * Serves the process handover detail report page and the web methods that the report grid and a
 * mobile client call on handover bills. Initialize puts into the page Context two data providers
 * built from the page parameters, plus permission and configuration flags. Grid actions delete,
 * audit, reverse-audit or generate bills through stored procedures, each sending the comma-joined
 * bill ids, the session employee and the caller address from GetIP. The mobile methods read bills
 * and handover history with direct SQL. SaveHandOverApi sends a posted JSON bill through one of
 * three GetPacket builders, then on to the domain service or bill manager. Every database call
 * opens and disposes its own context from the resolved factory, so no connection is shared between
 * methods.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.BillCenter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
 
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeHandle
{
    /// <summary>
    /// 工序交接明细表
    /// </summary>
    public class SelfMadeHandleDetail : ReportBaseController<SelfMadeHandleDetaiParam>
    {
        /// <summary>
        /// Helper that builds product image URLs; in this class only GetSelfHandOverDetail reads
        /// it.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils; 
        /// <summary>
        /// Handover application service, resolved once per instance; GetPacketHandOverBillByApp
        /// calls it to get a new bill code.
        /// </summary>
        public ISelfMadeHandOverAppService appSerivce { get; }
        /// <summary>
        /// 明细表
        /// </summary>
        public SelfMadeHandleDetail()
        {
            // Both dependencies are created when the controller is constructed, so every web
            // method on the same instance shares these objects.
            this.billUISearchUtils = new BillUISearchUtil();
            this.appSerivce = Resolve<ISelfMadeHandOverAppService>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base initialisation runs first. The entries below are then added to Context, and
            // both data sources are built from the same pageParams, so the detail grid and the
            // material list use one filter set.
            base.Initialize();
            Context["DataSource"] = new SelfMadeHandleDetailDataProvider(this.pageParams);
            Context["MaterialDataSource"] = new SelfMadeHandleMateDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_SELFMADEHANDOVERDETAIL_EXPORT;
            Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            // The produce date, valid date and goods number flags are true only when the user
            // setting is on and Costing is not 1. Any Costing value other than 1 leaves the
            // setting's own value in effect.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && UserConfigSetting.Costing != 1;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && UserConfigSetting.Costing != 1;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADEHANDOVERDETAIL_PRINT;
            Context["billtype"] = BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
            Context["isauditbill"] = LimitSetting.LIMIT_AUDIT_SELFMADEHANDOVER;
            Context["isdeletebill"] = LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_DELETE;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.Costing != 1;
        }

        /// <summary>
        /// Returns a fixed page id and title for the report page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADEHANDOVER_BILL_VIEW",
                PageTitle = "工序交接明细表"
            };
        }

        #region 表格操作

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="BillNumberIDList">删除ID</param>
        /// <param name="BillType">类型</param>
        /// <returns>成功Id</returns>
        [WebMethod]
        public List<string> DeleteBill(List<string> BillNumberIDList, int BillType)
        {
            // The ids go to the stored procedure as one comma-separated string, so an empty list
            // sends an empty string. The strings the procedure returns become the result. Any
            // exception is swallowed and null is returned, so callers must treat null as failure,
            // distinct from an empty list.
            string BillNumberIDs = string.Join(",", BillNumberIDList);
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@BillNumberIDs", BillNumberIDs);
                    parameter.Add("@BillType", BillType);
                    parameter.Add("@OperateEID", SessionManager.EID);
                    parameter.Add("@IP", GetIP());
                    // No transaction is passed here, while the two audit methods pass the new
                    // context's Db.Transaction.
                    var billnumberids = Db.Query<string>("Gp_BatchDelSelfMadeBill", parameter, null, true, null, CommandType.StoredProcedure).ToList();
                    return billnumberids;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 反审批
        /// </summary>
        /// <param name="BillNumberIDList">编码</param>
        /// <param name="BillType">类型</param>
        /// <returns>成功id</returns>
        [WebMethod]
        public List<string> BatchReverseAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            // Same shape as DeleteBill: comma-joined ids, session employee and caller address,
            // with null returned on any exception. Here the address parameter is named @Ip and the
            // context's transaction is passed to the query.
            string BillNumberIDs = string.Join(",", BillNumberIDList);
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@BillNumberIDs", BillNumberIDs);
                    parameter.Add("@BillType", BillType);
                    parameter.Add("@OperateEID", SessionManager.EID);
                    parameter.Add("@Ip", GetIP());
                    //反审批单据
                    var billnumberids = Db.Query<string>("Gp_BatchReverseAudBill", parameter, Db.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    return billnumberids;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        ///  审批
        /// </summary>
        /// <param name="BillNumberIDList">编码</param>
        /// <param name="BillType">类型</param>
        /// <returns>成功id</returns>
        [WebMethod]
        public List<string> BatchAuditingBill(List<string> BillNumberIDList, int BillType)
        {
            string BillNumberIDs = string.Join(",", BillNumberIDList);
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@BillNumberIDs", BillNumberIDs);
                    // The audit time is the server's current time, sent as a string in the current
                    // culture's format rather than as a typed date.
                    parameter.Add("@AuditTime", DateTime.Now.ToString());
                    parameter.Add("@BillType", BillType);
                    parameter.Add("@Auditor", SessionManager.EID);
                    parameter.Add("@Ip", GetIP());
                    //审批单据
                    var billnumberids = Db.Query<ResultMessage>("Gp_BatchAuditeManufactureBill", parameter, Db.Transaction, true, null, CommandType.StoredProcedure).ToList().Select<ResultMessage, string>(s => s.Error).ToList();
                    return billnumberids;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 生成单据
        /// </summary>
        /// <param name="ids">billnumberid</param>
        /// <param name="generatetype">生成类型</param>
        /// <param name="showtype">显示类型 0：明细  1：主表</param>
        /// <returns></returns>
        [WebMethod]
        public HashObject GenerateBillData(List<HashObject> ids, int generatetype, int showtype)
        {
            // The result always carries both "success" and "error" keys, each possibly an empty
            // list.
            var ret = new HashObject();
            IHashObjectList success = new HashObjectList();
            IHashObjectList error = new HashObjectList();
            // Deduplicates the rows by billnumberid and keeps the first row of each bill, so each
            // bill is generated once. That first row also supplies the billcode for the message
            // and is the object placed in the success or error list.
            var idlist = from t in ids
                         group t by t.GetValue("billnumberid", 0) into x
                         select x.First();
            foreach (var id in idlist)
            {
                List<int> listid = null;
                // With showtype 0, the ids of every selected row of that bill are passed on; any
                // other showtype leaves listid null. Example: rows {bill 7, id 1}, {bill 7, id 2},
                // {bill 9, id 3} give one call for bill 7 with [1,2] and one for bill 9 with [3].
                if (showtype == 0)
                {
                    listid = ids.Where(t => t.GetValue<int>("billnumberid") == id.GetValue<int>("billnumberid")).Select(t => t.GetValue<int>("id")).ToList();
                }
                // The domain service is resolved again for each bill. Employee and tenant come
                // from the session, and generatetype is passed through unchanged.
                BillResultOutput billResult = IocInstance.Resolve<SelfMadeHandOverDomainService>().CreateTicketBill(id.GetValue<int>("billnumberid", 0), SessionManager.EID, SessionManager.TenantId,
                    generatetype, true, listid, false);
                // Both branches write the same bracketed bill code followed by the service
                // message. Only the target list differs, so the client tells outcomes apart by
                // which list an entry is in.
                if (billResult.Result.Type == MsgType.Success)
                {
                    id["message"] = "【" + id.GetValue("billcode", "") + "】" + billResult.Result.Message;
                    success.Add(id);
                }
                else
                {
                    id["message"] = "【" + id.GetValue("billcode", "") + "】" + billResult.Result.Message;
                    error.Add(id);
                }
            }
            ret["success"] = success;
            ret["error"] = error;
            return ret;
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="items">id</param>
        /// <param name="qty">状态</param>
        public string UpdateStatus(List<HashObject> items, int qty)
        {
            // Builds two comma lists, with the trailing comma trimmed before use; billnumberids
            // repeats a bill once for each selected row of it.
            string ids = "";
            string billnumberids = "";
            items.ForEach(v =>
            {
                ids += v.GetValue("id", "") + ",";
                billnumberids += v.GetValue("billnumberid", "") + ",";
            });
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@qty", qty);
                parameters.Add("@billnumberids", billnumberids.Trim(','));
                parameters.Add("@ids", ids.Trim(','));
                parameters.Add("@otherids", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs two statements in one batch. The first gathers into @otherids the IDs of
                // rows in the listed bills that are not matched by f_split(@ids) and already have
                // ReportQty above 0; STUFF removes the leading comma that FOR XML PATH leaves. The
                // second sets ReportQty to @qty on the remaining unmatched rows whose ReportQty is
                // 0. The select has to run first, or freshly updated rows would be gathered as
                // already non-zero.
                string sql = @"select @otherids=STUFF(( SELECT  ',' +convert(VARCHAR, db.id) from  Bill_SelfMadeHandOverBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a left join f_split(@ids,',')fd on db.ID=fd.a where ISNULL(fd.a,0)=0 and db.ReportQty>0 FOR XML PATH('')), 1, 1, '');
update db set ReportQty=@qty from  Bill_SelfMadeHandOverBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a left join f_split(@ids,',')fd on db.ID=fd.a where ISNULL(fd.a,0)=0 and db.ReportQty=0;";
                Db.Execute(sql, parameters);
                // Pass the returned list to RedoUpdateStatus so it leaves those rows alone.
                // Example: bill 5 has rows 1, 2 and 3, row 1 is selected, row 2 has ReportQty 0
                // and row 3 has 4; with qty 1, row 2 becomes 1 and "3" is returned.
                return parameters.Get<string>("@otherids");
            }
        }

        /// <summary>
        /// 重新修改状态
        /// </summary>
        /// <param name="items">id</param>
        /// <param name="otherids">其他id</param>
        public void RedoUpdateStatus(List<HashObject> items,string otherids)
        {
            // Reverses UpdateStatus. It takes the same items and the otherids string that
            // UpdateStatus returned.
            string ids = "";
            string billnumberids = "";
            items.ForEach(v =>
            {
                ids += v.GetValue("id", "") + ",";
                billnumberids += v.GetValue("billnumberid", "") + ",";
            });
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberids", billnumberids.Trim(','));
                parameters.Add("@ids", ids.Trim(','));
                parameters.Add("@otherids", otherids);
                // Sets ReportQty back to 0 on every unselected row of the listed bills except
                // those in @otherids, which were the rows already non-zero before UpdateStatus
                // ran. Continuing the UpdateStatus example, row 2 returns to 0 and row 3 keeps 4.
                string sql = @"update db set ReportQty=0 from  Bill_SelfMadeHandOverBill db inner join f_split(@billnumberids,',')fb on db.BillNumberId=fb.a left join f_split(@ids,',')fd on db.ID=fd.a left join f_split(@otherids,',') fo on db.id=fo.a where ISNULL(fd.a,0)=0 and isnull(fo.a,0)=0
                    ";
                Db.Execute(sql, parameters);
            }
        }

        #endregion

        #region 手机端api

        /// <summary>
        /// Finds the caller address for the bill procedures. It tries X-Forwarded-For, then
        /// REMOTE_ADDR, then UserHostAddress, and returns an empty string when there is no HTTP
        /// context or request.
        /// </summary>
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
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string REG_IP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, REG_IP))
            {
                return ip;
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// 根据编码获取单据编码
        /// </summary>
        /// <param name="billcode">单据编码</param>
        /// <param name="billtype">类型</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetBillnumberId(string billcode, int billtype)
        {
            // Matches on the exact code and type in Bill_SelfMadeTicketIndex. Returns BillNumberID
            // and BillType from the first matching row, or null when none matches.
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billcode", billcode);
                parameters.Add("@billtype", billtype);
                IHashObject sh_entity = Db.SelectFirstRow("select BillNumberID,BillType from Bill_SelfMadeTicketIndex where BillCode=@billcode and BillType=@billtype", parameters);
                if (sh_entity != null)
                {
                    return sh_entity;
                }
                return null;
            }
        }

        /// <summary>
        /// 获取各种类型单据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Hands the bill type straight to SelectorUtilsService and returns its result
            // unchanged.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 获取工序交接单列表
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="type"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetSelfMadeHandOverBillList(int EID, int type, int pageNo, int pageSize, string pageParams)
        {
            // The filter arrives as JSON text and is deserialized into the report parameter type.
            // The operator id sent to the procedure comes from the session.
            var Params = JsonConvert.DeserializeObject<SelfMadeHandleDetaiParam>(pageParams);
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@OperatorId", SessionManager.EID);
                parameter.Add("@StartDate", Params.StartDate);
                parameter.Add("@EndDate", Params.EndDate);
                parameter.Add("@BillCode", Params.BillCode);
                parameter.Add("@TaskBillcode", Params.TaskBillcode);
                parameter.Add("@Dispatchbillcode", Params.DispatchBillcode);
                // These list-type filters pass through AsEmptyIfNull before they are added. WID,
                // EID, the bill codes and Filter are passed as they stand.
                parameter.Add("@PIDs", Params.PID.AsEmptyIfNull());
                parameter.Add("@ProcedureIds", Params.ProcedureId.AsEmptyIfNull());
                parameter.Add("@ProcedureType", Params.ProcedureType.AsEmptyIfNull());
                parameter.Add("@AllowOverMove", Params.AllowOverMove.AsEmptyIfNull());
                parameter.Add("@WIDs", Params.WID);
                parameter.Add("@EIDs", Params.EID);
                parameter.Add("@type", type);
                // Paging is done by the procedure from PageNo and PageSize; this method only
                // materialises the rows it returns.
                parameter.Add("@PageNo", pageNo);
                parameter.Add("@PageSize", pageSize);
                parameter.Add("@Filter", Params.Filter);
                parameter.Add("@BillCodes", Params.BillCodes);//工序交接单单号
                return Db.Query<SelfMadeHandOverBillDetail_LoadBillDto>("Web_SearchSelfMadeHandOverBillList_App", parameter, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// 获取自制工序交接单详情
        /// </summary>
        /// <param name="billnumberID">单据billnumberID</param>
        /// <param name="ID">单据ID</param>
        /// <returns></returns>
        [WebMethod]
        public object GetSelfHandOverDetail(long billnumberID, int ID)
        {
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The inner joins to the dispatch procedure flow, dispatch bill and dispatch index
                // mean a handover row is returned only if it links back to a dispatch row. The
                // dispatch row's receiveqty comes back as ProductReceiveQty. IsExistHandOver is 1
                // when any multi-handover record exists for this bill row.
                string sql = @"
                                select b.id,b.billnumberid,b.billtype,b.frombillnumberid,b.frombilltype, bdi.billcode as DispatchBillCode 
                                ,bp.pid,bp.WithPic ,bp.usercode as Pusercode,bp.fullname as Pfullname
                                ,b.qty,b.receiveqty,bdb.receiveqty as ProductReceiveQty,b.qualifiedqty,b.concessionqty,b.selfmadescrapqty,b.materialscrapqty
                                ,c.procedureid, c.fullname,PD.procedureid as nextprocedureid,pd.fullname as NextFullName,u.fullname as Unit 
                                ,b.WorkGroupID, wg.fullname as WorkGroupFullName,wg.usercode as WorkGroupUserCode
                                ,WS.WID, WS.fullname as WFullName,WS.usercode as WUserCode    
								,e.EID as HandOverEID, e.fullname as HandOverEFullName 
								,be.EID as ReceiveEID, be.fullname as ReceiveEFullName   
								,bw.WID as NextWID, bw.fullname as NextWFullName                                
                                ,pf.AllowOverMove,case when pf.AllowOverMove =1 then '是' else '否' end as AllowOverMovestr ,b.ProcedureType
                                ,case when (select top 1 1 from Bill_SelfMadeHandOverBill_MultiHandOver mho where b.billNumberID=mho.billNumberID and b.billType=mho.billtype and b.ID=mho.billid) = 1 then 1 else 0 end IsExistHandOver 
                                from Bill_SelfMadeHandOverBill b 
                                inner join Bill_SelfMadeHandOverIndex sh on b.billnumberid=sh.billnumberid and b.billtype=sh.billtype
                                inner join bas_ptype bp on b.pid = bp.pid 
                                left join Bas_Procedure c on b.procedureid = c.procedureid --工序
                                left join Bas_Procedure PD on b.nextprocedureid = PD.procedureid --下一道工序
                                left join Bas_WorkGroup WG on b.WorkGroupID = WG.WorkGroupID --工作组
								left join Bas_Employee e on b.HandOverEID = e.EID --移交人
                                left join Bas_Workshop WS on b.WID = WS.WID --生产车间
                                left join Bas_Employee be on b.ReceiveEID = be.EID --接收人
                                left join Bas_Workshop bw on b.NextWID = bw.WID --接收车间
                                LEFT JOIN dbo.Bas_PType_Unit u ON u.UId = b.UID
                                inner join Bill_SelfMadeDispatchBill_ProcedureFlow dpf on b.frombillid=dpf.id and b.frombilltype=dpf.billtype
                                inner join Bill_SelfMadeDispatchBill bdb on dpf.RelativeProductRowID=bdb.RelativeProductRowID and dpf.billnumberid=bdb.billnumberid
                                inner join Bill_SelfMadeDispatchIndex bdi on bdb.billnumberid=bdi.billnumberid and bdb.billtype=bdi.billtype
                                left join Bill_SelfMadeTaskBill_ProcedureFlow pf on pf.BillNumberId=dpf.FromBillNumberId and pf.BillType=dpf.FromBillType and pf.ID=dpf.FromBillID
                                where b.billtype = 708 and b.billnumberid = @billnumberid and b.id= @id";
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", billnumberID);
                parameter.Add("@id", ID);
                var result = Db.Query<SelfMadeHandOverBillDetail_LoadBillDto>(sql, parameter).FirstOrDefault();
                // The image URL is filled only when a row was found and its product has WithPic 1.
                // When nothing matches, null is returned.
                if (result != null && result.WithPic == 1)
                {
                    result.ImageUrl = billUISearchUtils.GetImageUrl(result.PID);
                }
                return result;
            }
        }

        /// <summary>
        /// 保存或移交，重新编辑工序交接单  
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="billnumberid"></param>
        /// <param name="IsExistHandOver"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public object SaveHandOverApi(int EID, long billnumberid, bool IsExistHandOver, string bill)
        {
            BillResultOutput result;
            // Three paths. An existing bill that already has handover records is re-edited; an
            // existing bill without them gets a handover; a billnumberid of 0 or less creates a
            // new bill.
            if (billnumberid > 0)
            {
                try
                {
                    if (IsExistHandOver == true)//重新编辑
                    {
                        //序列化单据界面传过来的新增的明细集合
                        List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> dto = GetPacketRehandOverByApp(EID, bill);
                        // The list passed here holds all existing multi-handover records of the
                        // row plus the new one built by GetPacketRehandOverByApp.
                        result = IocInstance.Resolve<SelfMadeHandOverDomainService>().SaveAndHandOver(dto, true);

                        // The operation log is written only after a successful result; a null
                        // Result counts as not successful.
                        if (result.Result != null && result.Result.Type == MsgType.Success)
                        {
                            BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationLog.BillOperationType.HandoverByApp);
                        }
                    }
                    else//保存
                    {
                        //序列化单据界面传过来的参数
                        SelfMadeHandOverBillDetail_SaveDto dto = GetPacketHandOverByApp(EID, bill);
                        result = IocInstance.Resolve<SelfMadeHandOverDomainService>().HandOver(dto, true);
                        if (result.Result != null && result.Result.Type == MsgType.Success)
                        {
                            BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationLog.BillOperationType.HandoverByApp);
                        }
                    }
                }
                catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                {
                    // A bill-handling exception becomes a result that carries its own handle
                    // result. Any other exception becomes a generic failure result, so both
                    // existing-bill paths return a result object instead of throwing.
                    result = new BillResultOutput(ex.HandleResult);
                }
                catch (Exception)
                {
                    result = BillResultOutput.Failed("移交或保存异常！");
                }
            }
            else //新增
            {
                //序列化单据界面传过来的参数
                SelfMadeHandOverBillIndex_SaveDto dto = GetPacketHandOverBillByApp(EID, bill);
                // The new bill is refused, before anything is saved, when
                // GetPacketHandOverBillByApp reports the dispatch source as already referenced by
                // a handover.
                if (dto.IsHandOverRefer > 0)
                {
                    return BillResultOutput.Failed("该派工单已经存在相应的工序交接单，请重试！");
                }
                ISelfMadeBillManager billMannager = Resolve<ISelfMadeBillManager>();
                // A zero tenant falls back to the session tenant. The bill is saved as already
                // audited, by the current employee at the current time.
                if (dto.TenantId == 0) dto.TenantId = SessionManager.TenantId;
                dto.IfAudit = 1;
                dto.Auditor = SessionManager.EID;
                dto.AuditTime = DateTime.Now;
                dto.CurrentEID = SessionManager.EID;
                DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto> handOverIndexMapper = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dto, BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                result = billMannager.Save<SelfMadeHandOverBillIndex_SaveDto>(handOverIndexMapper);
                // The notification and the add log both run only when the save succeeds with a
                // positive bill number.
                if (result.Result != null && result.Result.BillNumberid > 0 && result.Result.Type == MsgType.Success)
                {
                    new SendMessage().PacketData(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, null, true);
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationLog.BillOperationType.AddByApp);
                }
            }
            return result;
        }

        /// <summary>
        /// 处理数据，重新编辑工序交接单   
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        public List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> GetPacketRehandOverByApp(int EID, string bill)
        {
            //本道工序之前生产车间+工作组+工序+下一道工序         
            List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> _multihangover = new List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity>();
            // The posted JSON is read as a handover bill row. Only Details[0] is used, so Details
            // must hold at least one entry.
            Bill_SelfMadeHandOverBill_Entity _bill = JsonConvert.DeserializeObject<Bill_SelfMadeHandOverBill_Entity>(bill);
            //修改生产车间+工作组+工序+下一道工序
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", _bill.BillNumberID);
                parameter.Add("@billid", _bill.ID);
                // Loads every existing multi-handover record of this bill row. The next query
                // reads showorder from one of those rows; it has no ORDER BY, so which row
                // supplies it is whatever the database returns first.
                _multihangover = Db.Query<Bill_SelfMadeHandOverBill_MultiHandOver_Entity>(@"select * From Bill_SelfMadeHandOverBill_MultiHandOver where billid = @billid and billnumberid = @billnumberid and billtype = 708 ", parameter).ToList();
                var hangover = Db.SelectFirstRow("select showorder From Bill_SelfMadeHandOverBill_MultiHandOver where billid = @billid and billnumberid=@billnumberid and billtype = 708  ", parameter);
                // The new record's row index is that showorder plus 1, or 0 when the row has no
                // records yet. Example: showorder 2 gives 3.
                _bill.Details[0].__RowIndex = (hangover == null ? 0 : hangover.GetValue<int>("showorder", 0) + 1);
                // The handed-over quantity is qualified plus concession, and the scrap quantities
                // are left out. Example: 8 qualified and 2 concession give 10.
                _bill.Details[0].HandOverQty = _bill.Details[0].QualifiedQty + _bill.Details[0].ConcessionQty;
                _bill.Details[0].Maker = EID;
                _bill.Details[0].IsHandOver = true;
                _bill.Details[0].HandOverTime = DateTime.Now;
                // The new record is appended after the loaded ones, so the returned list is the
                // old records followed by the new one.
                _multihangover.Add(_bill.Details[0]);
            }

            return _multihangover;
        }
        /// <summary>
        /// 处理数据，移交工序交接单   
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        public SelfMadeHandOverBillDetail_SaveDto GetPacketHandOverByApp(int EID, string bill)
        {
            //本道工序之前生产车间+工作组+工序+下一道工序         
            SelfMadeHandOverBillDetail_SaveDto details = JsonConvert.DeserializeObject<SelfMadeHandOverBillDetail_SaveDto>(bill);
            //修改生产车间+工作组+工序+下一道工序
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", details.BillNumberID);
                parameter.Add("@billid", details.ID);
                // Unlike the re-edit path, this showorder lookup filters only by bill number and
                // type 708, not by row. Its value can therefore come from a record of any row in
                // the bill.
                var rst = Db.SelectFirstRow("select showorder From Bill_SelfMadeHandOverBill_MultiHandOver where billnumberid=@billnumberid and billtype = 708  ", parameter);
                // Same rules as the re-edit path: the row index is showorder plus 1, or 0 when
                // nothing was found, and the handover quantity is qualified plus concession.
                // Details must not be empty.
                details.Details[0].__RowIndex = (rst == null ? 0 : rst.GetValue<int>("showorder", 0) + 1);
                details.Details[0].HandOverQty = details.Details[0].QualifiedQty + details.Details[0].ConcessionQty;
                details.Details[0].Maker = EID;
                details.Details[0].IsHandOver = true;
                details.Details[0].HandOverTime = DateTime.Now;
            }
            return details;
        }
        /// <summary>
        /// 处理数据，新增工序交接单 
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        public SelfMadeHandOverBillIndex_SaveDto GetPacketHandOverBillByApp(int EID, string bill)
        {
            //本道工序之前生产车间+工作组+工序+下一道工序         
            SelfMadeHandOverBillIndex_SaveDto _bill = JsonConvert.DeserializeObject<SelfMadeHandOverBillIndex_SaveDto>(bill);
            // Starts as an empty dispatch header, so the field copies further down still run, with
            // default values, when no dispatch bill number is given.
            SelfMadeDispatchBillIndex_SaveDto dto = new SelfMadeDispatchBillIndex_SaveDto();
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // All filling happens only for a bill not yet saved (BillNumberID 0 or less);
                // otherwise the deserialized bill is returned unchanged.
                if (_bill.BillNumberID <= 0)
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@billnumberid", _bill.DispatchBillnumberID);
                    // When a dispatch bill number is given, the dispatch header of type 707
                    // supplies the workshop, department and IsHandOverRefer copied onto the new
                    // bill.
                    if (_bill.DispatchBillnumberID > 0)
                    {
                        //获取派工单的主表数据
                        dto = Db.Query<SelfMadeDispatchBillIndex_SaveDto>(@"
                                        select idx.WID,w.FULLNAME WFULLNAME,E.FULLNAME EFULLNAME,D.FULLNAME DFULLNAME,idx.EID,idx.DID,idx.IsHandOverRefer
			                            from Bill_SelfMadeDispatchIndex idx
			                            inner join bas_workshop w on idx.wid=w.wid
			                            inner join Bas_Employee e on idx.eid=e.eid
			                            inner join Bas_Department d on idx.did=d.did
                                        where billnumberid = @billnumberid and billtype = 707 ", parameter).FirstOrDefault();
                    }
                    //构造SelfMadeHandOverBillIndexSaveDto的数据
                    _bill.BillDate = DateTime.Now.FormatCN();
                    // The bill code is requested with the bill's type, number and the bill date
                    // just set, using SID 2 to match the SID put on the bill below.
                    GetBillCodeEntity GetBillCodeEntity = new GetBillCodeEntity();
                    GetBillCodeEntity.BillType = _bill.BillType;
                    GetBillCodeEntity.BillNumberID = _bill.BillNumberID;
                    GetBillCodeEntity.BillDate = _bill.BillDate;
                    GetBillCodeEntity.SID = 2;
                    //获取单号
                    string billcode = appSerivce.GetBillCode(GetBillCodeEntity);
                    // The remaining header values are fixed for bills created this way. Workshop,
                    // department and the reference flag are copied from the dispatch header.
                    _bill.BillCode = billcode;
                    _bill.MakerName = "制单人";
                    _bill.Maker = EID;
                    _bill.SID = 2;
                    _bill.SFullName = "默认分支机构";
                    _bill.ImportType = -900;
                    _bill.HandOverType = 2;
                    _bill.IfUpdateData = true;
                    _bill.WID = dto.WID;
                    _bill.WFullName = dto.WFullName;
                    _bill.DID = dto.DID;
                    _bill.DFullName = dto.DFullName;
                    _bill.IsHandOverRefer = dto.IsHandOverRefer;
                    //获取派工单的自制表体数据信息
                    SelfMadeHandOverBillDetail_SaveDto fristdetail = _bill.Details.Where(p => p.__RowIndex == 0).FirstOrDefault();
                    // Only the detail with __RowIndex 0 is treated as the submitting row. If there
                    // is none, the header is returned with its details untouched.
                    if (fristdetail != null)
                    {
                        //获取表体
                        parameter.Add("@pid", fristdetail.PID);
                        // Reuses the same parameter set, so @billnumberid still holds the dispatch
                        // bill number. A matching dispatch row for this product overrides the
                        // header's IsHandOverRefer, and SaveHandOverApi checks that value.
                        SelfMadeDispatchBillDetail_SaveDto dbd = Db.Query<SelfMadeDispatchBillDetail_SaveDto>(@"
                                        select idx.IsHandOverRefer
			                            from Bill_SelfMadeDispatchBill idx
                                        where billnumberid = @billnumberid and billtype = 707 and pid = @pid ", parameter).FirstOrDefault();
                        if (dbd != null)
                        {
                            _bill.IsHandOverRefer = dbd.IsHandOverRefer;
                        }
                        //修改表体
                        fristdetail.Maker = EID;
                        // The handover quantity is qualified plus concession. Each nested entry of
                        // this row gets the same quantities, maker and handover stamp, so the
                        // nested Details list must not be null.
                        fristdetail.HandOverQty = fristdetail.QualifiedQty + fristdetail.ConcessionQty;
                        foreach (var bannount in fristdetail.Details)
                        {
                            bannount.BillType = fristdetail.BillType;
                            bannount.HandOverQty = fristdetail.HandOverQty;
                            bannount.ConcessionQty = fristdetail.ConcessionQty;
                            bannount.QualifiedQty = fristdetail.QualifiedQty;
                            bannount.SelfMadeScrapQty = fristdetail.SelfMadeScrapQty;
                            bannount.MaterialScrapQty = fristdetail.MaterialScrapQty;
                            bannount.Maker = EID;
                            bannount.IsHandOver = true;
                            bannount.HandOverTime = DateTime.Now;
                        }
                        //修改收货量为最初提交工序的总移交量
                        foreach (SelfMadeHandOverBillDetail_SaveDto do_hand_over_bill_detail_entity in _bill.Details.ToList().Where(p => p.NextProcedureID == fristdetail.NextProcedureID && p.__RowIndex != fristdetail.__RowIndex))
                        {

                            // Other rows that hand over to the same next procedure take the first
                            // row's ReceiveQty.
                            do_hand_over_bill_detail_entity.ReceiveQty = fristdetail.ReceiveQty;
                        }
                        //返修修改工序为移交人+车间+工序
                        foreach (SelfMadeHandOverBillDetail_SaveDto do_hand_over_bill_detail_entity in _bill.Details.ToList().Where(p => p.ProcedureID == fristdetail.NextProcedureID))
                        {
                            // Rows whose own procedure is the first row's next procedure become
                            // its receivers: their hand-over employee is its receiver, their
                            // workshop its next workshop, and their ReceiveQty its handover
                            // quantity. This loop runs after the previous one, so a row matching
                            // both keeps this ReceiveQty. Example: first row A to B with 8
                            // qualified and 2 concession; the B row gets ReceiveQty 10.
                            do_hand_over_bill_detail_entity.HandOverEID = fristdetail.ReceiveEID;
                            do_hand_over_bill_detail_entity.WID = fristdetail.NextWID;
                            do_hand_over_bill_detail_entity.ReceiveQty = fristdetail.HandOverQty;
                        }
                    }
                }
            }
            return _bill;
        }

        /// <summary>
        /// 获取工序交接执行信息
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetSelfMultiHandOverDetail(long billnumberID, int ID)
        {
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Left joins to the dispatch tables keep rows that have no dispatch link, with
                // those columns null. Handoverstate compares qualified plus concession plus both
                // scrap quantities with receiveqty: 0 is not started, below is in progress, at or
                // above is finished. Example: receiveqty 10 and a sum of 4 gives in progress; a
                // sum of 0 is not started even when receiveqty is also 0.
                string sql = @"
                                select b.id,b.billnumberid,b.billtype,b.frombillnumberid,b.frombilltype,b.frombillid,b.fromdispatchbillid, bdi.billcode as DispatchBillCode,sh.billcode
                                ,bp.pid,bp.usercode as Pusercode,bp.fullname as Pfullname
                                ,b.WorkGroupID, wg.fullname as WorkGroupFullName
                                ,b.wid ,WS.fullname as WFullName
                                ,b.nextwid ,bw.fullname as NextWFullName
                                ,b.qty,b.Handoverqty,b.receiveqty,b.qualifiedqty,b.concessionqty,b.selfmadescrapqty,b.materialscrapqty                                
                                ,c.procedureid, c.fullname,PD.procedureid as nextprocedureid,pd.fullname as NextFullName,u.fullname as Unit 
                                ,b.ProcedureType,case when pf.AllowOverMove =1 then '是' else '否' end as AllowOverMovestr 
                                ,case when (b.QualifiedQty + b.ConcessionQty + b.MaterialScrapQty + b.SelfMadeScrapQty)=0  then '未开始'
                                when (b.QualifiedQty + b.ConcessionQty + b.MaterialScrapQty + b.SelfMadeScrapQty) < b.receiveqty  then '进行中' 
                                when (b.QualifiedQty + b.ConcessionQty + b.MaterialScrapQty + b.SelfMadeScrapQty) >= b.receiveqty  then '已完工'  else '' end Handoverstate 
                                from Bill_SelfMadeHandOverBill b 
                                inner join Bill_SelfMadeHandOverIndex sh on b.billnumberid=sh.billnumberid and b.billtype=sh.billtype
                                inner join bas_ptype bp on b.pid = bp.pid 
                                left join Bas_Procedure c on b.procedureid = c.procedureid --工序
                                left join Bas_Procedure PD on b.nextprocedureid = PD.procedureid --下一道工序
                                LEFT JOIN dbo.Bas_PType_Unit u ON u.UId = b.UID
                                left join Bas_WorkGroup WG on b.WorkGroupID = WG.WorkGroupID --工作组
                                left join Bas_Workshop WS on b.WID = WS.WID --生产车间
                                left join Bas_Workshop bw on b.NextWID = bw.WID --接收车间
                                left join Bill_SelfMadeDispatchBill_ProcedureFlow dpf on b.frombillid=dpf.id and b.frombilltype=dpf.billtype
                                left join Bill_SelfMadeDispatchBill bdb on dpf.RelativeProductRowID=bdb.RelativeProductRowID and dpf.billnumberid=bdb.billnumberid
                                left join Bill_SelfMadeDispatchIndex bdi on bdb.billnumberid=bdi.billnumberid and bdb.billtype=bdi.billtype
                                left join Bill_SelfMadeTaskBill_ProcedureFlow pf on pf.BillNumberId=dpf.FromBillNumberId and pf.BillType=dpf.FromBillType and pf.ID=dpf.FromBillID
                                where b.billtype = 708 and b.billnumberid = @billnumberid and b.id= @id";
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", billnumberID);
                parameter.Add("@id", ID);
                var result = Db.Query<SelfMadeHandOverBillDetail_LoadBillDto>(sql, parameter).FirstOrDefault();
                if (result == null)
                {
                    // Without a header row no history is loaded and null is returned.
                    return null;
                }
                // The history lists only records with IsHandOver 1, newest first, and reuses the
                // same @billnumberid and @id parameters.
                sql = @"                               
                        select ID,billnumberid,billtype,billid,e.fullname HandOverEFullName ,be.fullname as ReceiveEFullName
                        ,HandOverQty,qualifiedqty,concessionqty,selfmadescrapqty,materialscrapqty,handovertime ,a.Remarks
                        from Bill_SelfMadeHandOverBill_MultiHandOver a
                        left join bas_employee e on a.handovereid = e.eid 
                        left join bas_employee be on a.receiveeid = be.eid 
                        where billtype = 708 and billnumberid = @billnumberid and Billid= @id and IsHandOver = 1
                        order by handovertime desc";

                result.Details = Db.Query<Bill_SelfMadeHandOverBill_MultiHandOver_LoadBillDto>(sql, parameter).ToList();
                return result;
            }
        }

        /// <summary>
        /// 获取工序交接单需接收序号工序
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="relativeProductRowID"></param>
        /// <param name="procedurevalue"></param>
        /// <param name="AddorHandover"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetHandoverProcedureList(long billnumberid, int relativeProductRowID, int procedurevalue, int AddorHandover)
        {
            using (var Db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // For AddorHandover above 0, the candidates are procedures of this handover bill,
                // other than the current one, whose rows have no output recorded yet (all four
                // quantity columns sum to 0).
                string sql = @"select ProcedureID from Bill_SelfMadeHandOverBill where BillNumberId = @billnumberid and ProcedureID != @procedurevalue
                                and (QualifiedQty + ConcessionQty + MaterialScrapQty + SelfMadeScrapQty)=0";
                if (AddorHandover <= 0)
                {
                    // For 0 or below, the candidates come from the dispatch procedure flow for the
                    // given product row, excluding the current procedure. relativeProductRowID is
                    // used only by this query.
                    sql = @" SELECT ProcedureID FROM dbo.Bill_SelfMadeDispatchBill_ProcedureFlow where BillNumberId = @billnumberid and RelativeProductRowID = @relativeProductRowID and ProcedureID != @procedurevalue";
                }
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", billnumberid);
                parameter.Add("@relativeProductRowID", relativeProductRowID);
                parameter.Add("@procedurevalue", procedurevalue);
                var result = Db.Query<int>(sql, parameter).ToArray();
                // Returns a comma-joined id string such as "3,5", or an empty string when nothing
                // matches; ids are kept in the order and multiplicity the query returns.
                return string.Join(",", result);
            }
        }

        #endregion
    }
}
