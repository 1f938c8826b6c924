/*
 * Serves the production task bill page and its pad/app client through web methods that load,
 * create, save, audit, reverse-audit and delete the bill, plus lookups for goods, stock, materials
 * and procedures. Initialize fills the page Context with feature flags and either an existing bill
 * or a blank one, both built through ISelfMadeBillManager with a load mapper fixed to BillTypes.
 * Save and Audit both persist through manager.Save and may then create a dispatch bill through
 * appSerivce. Most other methods hand off directly to PublicAppService, appSerivce or
 * billUISearchUtils. SelfMadeTypeChange, LoadBillToApp, ReturnAudit and DeleteBill open their own
 * IDbContext and run SQL or stored procedures themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Linq.Expressions;

using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using InSearchPtypeMaterialDto = TelriDor.Web.BillPublicService.UIServices.Dtos.InSearchPtypeMaterialDto;
using OutSearchPtypeMaterialDto = TelriDor.Web.BillPublicService.UIServices.Dtos.OutSearchPtypeMaterialDto;
using OutSearchPtypeProcedureDto = TelriDor.Web.BillPublicService.UIServices.Dtos.OutSearchPtypeProcedureDto;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTask
{
    /// <summary>
    /// The generic argument SelfMadeTaskBillPageParams supplies base.pageParams, whose BillNumberId
    /// decides which bill Initialize loads and which number RefreshUIAfterSave passes on.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeTaskBillLimitValidator), SelfMadeTaskBillPagePowerItem.SeePage)]
    public class SelfMadeTaskBill : BillBaseController<SelfMadeTaskBillPageParams>, IBillPages, IGridConfigColumns
    { 
        #region ***** 单据基本属性 *****
        /// <summary>
        /// Created once per controller instance in the constructor. It serves picture URLs in
        /// LoadBillToApp and the material and procedure lookups further down.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Fixed bill type used by every load and save mapper, by the stored procedure call in
        /// ReturnAudit and by the type check in DeleteBill.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SELFMADE_TASKBILL_VCHTYPE;
            }
        }
        /// <summary>
        /// Set only in the constructor. The service behind it builds plan, task and order based
        /// bill bodies, generates dispatch and ticket bills and runs the Check* validations.
        /// </summary>
        public ISelfMadeTaskAppService appSerivce
        {
            get;
            private set;
        }
        /// <summary>
        /// Set only in the constructor. It backs the grid visibility query, bill codes, goods and
        /// stock lookups and the date and goods number costing check.
        /// </summary>
        public IPublicAppService PublicAppService
        {
            get;
            private set;
        }
        /// <summary>
        /// Resolved from the container when the object is built and replaceable afterwards through
        /// the public setter.
        /// </summary>
        public ILogger Logger
        {
            get;
            set;
        } = IocInstance.Resolve<ILogger>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfMadeTaskBill()
        {
            // Both services are resolved here, before any web method runs, so every method can use
            // them without null checks.
            PublicAppService = base.Resolve<IPublicAppService>();
            appSerivce = base.Resolve<ISelfMadeTaskAppService>();
            billUISearchUtils = new BillUISearchUtil();
        }
        #endregion

        #region ***** 单据界面初始化 *****
        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs first, so the Context entries below are written after
            // anything the base class sets.
            base.Initialize();

            // The three limit flags cover the material issue, material return and receipt bills
            // that come after this bill.
            Context["isHaveMaterialLimit"] = Config.LimitSetting.LIMIT_SELFMADEMATERIAL_BILL;
            Context["isHaveMaterialBackLimit"] = Config.LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL;
            Context["isHaveReceiveLimit"] = Config.LimitSetting.LIMIT_SELFMADERECEIVE_BILL;
            Context["isUseDoubleUnit"] = Config.UserConfigSetting.DoubleUnit;
            // Each of these three flags is true only when the user setting is on and
            // AllowDateGoodsnumberCosting also returns true. That service call runs once per flag.
            Context["IfUseGoodsNumber"] = Config.UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = Config.UserConfigSetting.IfUseProduceDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = Config.UserConfigSetting.IfUseValidDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            // A fresh manager is resolved on every call rather than being kept in a field.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            var dto = new LoadBillInputDto() { BillNumberID = base.pageParams.BillNumberId, BillType = BillTypes };
            var inputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillTypes);
            Context["allowprocessfunction"] = Config.UserConfigSetting.allowprocessfunction;
            // A BillNumberId above zero loads a stored bill. Zero or a negative value builds a new
            // blank bill instead.
            if (base.pageParams.BillNumberId > 0)
            {
                try
                {
                    Context["Bill"] = manager.LoadBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto);
                }
                catch
                {
                    // Any failure in LoadBill is replaced by a fixed "bill does not exist or has
                    // been deleted" message. The inner exception is neither logged nor kept.
                    throw new Exception("单据不存在或者被删除！");
                }
            }
            else
            {
                // Builds the blank bill from the same mapper, so the new bill also carries
                // BillTypes.
                Context["Bill"] = manager.NewBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto);
            }
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            //商品图片
            Context["LIMIT_BILL_UPLOADFILES"] = Config.LimitSetting.LIMIT_BILL_UPLOADFILES;
            //打印条码
            Context["IsShowBarcodePrint"] = Config.LimitSetting.LIMIT_BARCODEPRINT;
            //是否是S3版本
            Context["IsS3Version"] = VersionInfo.IsS3Version();
          // Quality check support needs the user setting on and the installed version not to be
          // S1. The float-unit flag below also needs DoubleUnit, so AllowSelfMadeQC true with
          // DoubleUnit false gives true and false.
          bool AllowSelfMadeQC = UserConfigSetting.AllowSelfMadeQC&&
              !VersionInfo.IsS1Version();
            Context["allowselfmadeqc"] = AllowSelfMadeQC;
          Context["allowselfmadeqcFloat"] = AllowSelfMadeQC&& UserConfigSetting.DoubleUnit;
        }
        #endregion

        #region ***** 表格初始化 *****
        /// <summary>
        /// 表格初始化
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            //【1】表格
            FxGridColumnsConfigCollection grid = new FxGridColumnsConfigCollection();
            //【2】配置项可见性
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Each row carries the column name in field 0 and a visibility code in field 1. With
            // no rows the grid collection comes back empty.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var columnname = dt.Rows[i][0].ToString();
                    var value = dt.Rows[i][1].ToString();
                    // Rows with an empty value are skipped. Non-numeric text would make
                    // Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(value))
                    {
                        int visible = Convert.ToInt32(value);
                        // Code 0 hides the column. Codes 1 and 2 both add it visible in both
                        // status slots. Any other code, for example 3, adds nothing for that
                        // column.
                        if (visible == 0)
                        {
                            grid.AddVisible(columnname, false);
                        }
                        else if (visible == 1)
                        {
                            grid.Add(columnname, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        }
                        else if (visible == 2)
                        {
                            grid.Add(columnname, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        }
                    }
                }
            }
            return grid;
        }
        #endregion

        #region ***** 保存单据 *****
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeTaskOrderIndex_SaveDto dto)
        {
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            // Audit time and auditor are stamped only when the client asks to audit on save. A
            // plain save leaves them as sent.
            if (dto.IfAudit == 1)
            {
                dto.AuditTime = DateTime.Now;
                dto.Auditor = SessionManager.EID;
            }
            var inputDto = new DefaultBillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>(dto, BillTypes);
            // The mapper pins the bill type to BillTypes before the manager saves it.
            var result = manager.Save<SelfMadeTaskOrderIndex_SaveDto>(inputDto);
            // A dispatch bill follows only when four things hold: the save was an audit,
            // madetaskapprovedworkbill is on, a result came back, and a positive bill number was
            // assigned.
            if (dto.IfAudit == 1 && UserConfigSetting.madetaskapprovedworkbill && result.Result != null && result.Result.BillNumberid > 0)
            {
                var dispatchResult = this.appSerivce.GenerateSelfMadeDispatchBill(result.Result.BillNumberid, 1, false);
                // If dispatch generation reports Error, its message is dropped and the save result
                // goes back unchanged. Otherwise, for example "Saved" and "Dispatch created"
                // become "Saved\r\nDispatch created".
                if (dispatchResult.Result.State != BillHandleState.Error)
                {
                    result.Result.Message = result.Result.Message + "\r\n" + dispatchResult.Result.Message;
                }
            }
            return result;
        }
        #endregion

        #region ***** 加载单据 *****
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Same load path as Initialize, but for any bill number the client passes in.
            try
            {
                ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
                var dto = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillTypes };
                var inputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillTypes);
                var result = manager.LoadBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto);
                return result;
            }
            catch (Exception e)
            {
                // Unlike Initialize, the original error is logged before the generic "not found or
                // deleted" exception is thrown.
                Log.Log(LogLevel.Error, e.Message, e);
                throw new Exception("单据不存在或者被删除！");
            }
        }
        #endregion
        #region ***** 方法 *****
        #region Pad调用服务
        /// <summary>
        /// 根据计划单获取单据体信息
        /// </summary>
        /// <param name="billnumberID">
        /// 计划单单号
        /// </param>
        /// <param name="DetailID">
        /// 明细ID，多个逗号分割
        /// </param>
        /// <param name="IfGetLastMatr">
        /// 是否调出上次物料领料耗用
        /// </param> 
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDto LoadPlanBill(long billnumberID, string DetailID,int IfGetLastMatr)
        {
            // Takes the last-material flag as an int, while LoadTaskBill takes it as a bool.
            // Callers must send the matching JSON type.
            return appSerivce.LoadPlanBill(billnumberID, DetailID, IfGetLastMatr);
        }

        /// <summary>
        /// 根据定制任务单获取单据体信息
        /// </summary>
        /// <param name="billnumberID">
        /// 定制任务单单号
        /// </param>
        /// <param name="DetailID">
        /// 明细ID，多个逗号分割
        /// </param>
        /// <param name="IfGetLastMatr">
        /// 是否调出上次物料领料耗用
        /// </param> 
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDto LoadTaskBill(long billnumberID, string DetailID,bool IfGetLastMatr)
        {
            // Builds the bill body from a custom task bill. DetailID restricts the body to the
            // listed detail rows.
            return appSerivce.LoadTaskBill(billnumberID, DetailID, IfGetLastMatr);
        }

        /// <summary>
        /// 根据销售订单获取单据体信息
        /// </summary>
        /// <param name="billnumberID">
        /// 销售单单号
        /// </param>
        /// <param name="DetailID">
        /// 明细ID，多个逗号分割
        /// </param>
        /// <param name="IfGetLastMatr">
        /// 是否调出上次物料领料耗用
        /// </param> 
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDto LoadOrderBill(long billnumberID, string DetailID,int IfGetLastMatr)
        {
            // Builds the bill body from a sales order, with the same DetailID and last-material
            // handling as LoadPlanBill.
            return appSerivce.LoadOrderBill(billnumberID, DetailID, IfGetLastMatr);
        }
        /// <summary>
        /// 自制单类型改变时，获取
        /// </summary>
        /// <param name="billtype">
        /// 单据类型
        /// </param>
        /// <param name="PID">
        /// 商品ID
        /// </param>
        /// <param name="Qty">
        /// 数量
        /// </param> 
        /// <returns></returns>
        [WebMethod]
        public List<SelfMadeTaskBill_LoadBillDto> SelfMadeTypeChange(int billtype,int PID, int Qty)
        {
            // Starts empty, but the catch returns null rather than this list, so callers must
            // handle both null and empty.
            List<SelfMadeTaskBill_LoadBillDto> List =new List<SelfMadeTaskBill_LoadBillDto> ();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "";
                try
                {
                    // A billtype of 300 reads child rows of the order BOM table. Any other value
                    // reads the standard BOM table.
                    if(billtype == 300)
                    {
                        // Selects order BOM rows whose PID matches a child of any detail row
                        // belonging to @PID, found through ParDetailID. Every row gets qty and
                        // mqty equal to the requested Qty, not scaled per component.
                        sql = @"SELECT 
	                            d.PID
	                            ,p.FullName
	                            ,p.UserCode 
                                ,@qty as qty
                                ,@qty as mqty
                                ,dbo.f_roundqty(@qty/pua.UnitRate)  as floatqty  
	                            ,p.BaseUnitId AS uid
	                            ,p.BaseUnitId AS muid  
	                            ,p.FloatUID
	                            ,bpu.FullName AS munit
	                            ,bpuf.FullName AS floatunit 
	                            ,pua.UnitRate AS  FloatUnitRate
	                            FROM  Bas_OrderBomDetail d
	                            INNER JOIN dbo.Bas_PType p ON p.PID = d.PID  
	                            INNER  JOIN (SELECT p.PID,p.FullName,p.UserCode,o.Qty FROM Bas_OrderBomDetail o INNER JOIN dbo.Bas_PType p ON p.PID = o.PID 
                                           WHERE  ParDetailID IN (SELECT DetailID FROM dbo.Bas_OrderBomDetail WHERE PID = @PID)) c ON c.PID = d.PID 
	                            LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=p.BaseUnitId  --基本单位
	                            LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=p.FloatUID   --浮动单位 
	                            LEFT JOIN Bas_PType_Unit_Assist pua ON p.pid=pua.PID AND pua.UId=p.FloatUID";

                    }
                    else
                    {
                        // Selects standard BOM components whose parent product is @PID. floatqty
                        // is f_roundqty(@qty / UnitRate), so Qty 10 with UnitRate 4 passes 2.5 to
                        // the rounding function.
                        sql = @"
                                SELECT 
                                d.PID
                                ,p.FullName
                                ,p.UserCode 
                                ,@qty as qty
                                ,@qty as mqty
                                ,dbo.f_roundqty(@qty/pua.UnitRate)  as floatqty  
                                ,p.BaseUnitId AS uid  
                                ,p.BaseUnitId AS muid  
                                ,p.FloatUID
                                ,bpu.FullName AS munit
                                ,bpuf.FullName AS floatunit 
                                ,pua.UnitRate AS FloatUnitRate 
                                FROM  Bas_BomDetail d
                                INNER JOIN dbo.Bas_PType p ON p.PID = d.PID 
                                INNER JOIN (SELECT p.PID,p.FullName,p.UserCode FROM Bas_BomDetail INNER JOIN dbo.Bas_PType p ON p.PID = Bas_BomDetail.PID 
                                            WHERE Bas_BomDetail.ParPID = @PID) c ON c.PID = d.PID 
                                LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=p.BaseUnitId  --基本单位
                                LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=p.FloatUID   --浮动单位
                                LEFT JOIN Bas_PType_Unit_Assist pua ON p.pid=pua.PID AND pua.UId=p.FloatUID 
                                ";
                    }
                    // The anonymous object binds @PID and @qty. With no assist-unit row, UnitRate
                    // and therefore floatqty come back null.
                    List = context.Query<SelfMadeTaskBill_LoadBillDto>((sql), new { PID = PID, qty = Qty }).ToList();
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    // Query failures are logged and reported to the caller only as a null result.
                    return null;
                }
            }
            return List;
        }

        /// <summary>
        /// 使用APP单据
        /// </summary>
        /// <param name="billnumberID">
        /// 销售单号
        /// </param>
        /// <param name="ID">
        /// ID
        /// </param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDtoToApp LoadBillToApp(long billnumberID, int ID)
        {
            try
            {
                ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
                var dto = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillTypes };
                var inputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillTypes);
                // The managed bill load is wrapped in the app DTO, and the three queries below
                // then fill its extra lists. @ID is a product row ID of this task bill, not a bill
                // number.
                var result = new SelfMadeTaskOrderIndex_LoadBillDtoToApp(manager.LoadBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto));
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters qparams = new SqlDbParameters();
                    qparams.Add("@billNumberID", billnumberID);
                    qparams.Add("@ID", ID);
                    // Unites three routes from a ticket back to the task product row. The first
                    // goes through a handover, a dispatch procedure flow and a task procedure
                    // flow. The second skips the handover. The third links the ticket straight to
                    // the product row. Only tickets with IfAudit 1 or 4 are listed, newest
                    // BillDate first, then highest ID.
                    result.ticketDetails = context.Query<SelfMadeTicketDetailToApp>(@"
                        SELECT A.ID,A.BillNumberID,A.MReportQty,A.MConcessionQty,A.MQualifiedQty,A.EID,A.WorkGroupID,A.ReportHour,A.PricingType,A.ReportType,B.BillDate,B.BillCode,A.ProcedureID,P.FullName,
                        G.FullName as EFullName,H.FullName as WorkGroupFullName,I.FullName AS Unit
                        FROM Bill_SelfMadeTicketBill A
                        INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeHandOverBill C ON A.FromBillNumberID = C.BillNumberID AND A.FromBillID = C.ID AND A.FromBillType = C.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON C.FromBillNumberID = D.BillNumberID AND C.FromBillID = D.ID AND C.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_ProcedureFlow E ON D.FromBillNumberID = E.BillNumberID AND D.FromBillID = E.ID AND D.FromBillType = E.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_Product F ON E.BillNumberID = F.BillnumberID AND E.RelativeProductRowID = F.RelativeProductRowID 
                        INNER JOIN Bas_Procedure P ON A.ProcedureId = P.ProcedureId
                        LEFT JOIN Bas_Employee G ON A.EID = G.EID
                        LEFT JOIN Bas_WorkGroup H ON A.WorkGroupID = H.WorkGroupID
                        LEFT JOIN Bas_Ptype_Unit I ON I.UID = A.MUID
                        Where F.ID = @ID AND B.IfAudit IN (1,4) 
                        UNION ALL
                        SELECT A.ID,A.BillNumberID,A.MReportQty,A.MConcessionQty,A.MQualifiedQty,A.EID,A.WorkGroupID,A.ReportHour,A.PricingType,A.ReportType,B.BillDate,B.BillCode,A.ProcedureID,P.FullName,
                        G.FullName as EFullName,H.FullName as WorkGroupFullName,I.FullName AS Unit
                        FROM Bill_SelfMadeTicketBill A
                        INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON A.FromBillNumberID = D.BillNumberID AND A.FromBillID = D.ID AND A.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_ProcedureFlow E ON D.FromBillNumberID = E.BillNumberID AND D.FromBillID = E.ID AND D.FromBillType = E.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_Product F ON E.BillNumberID = F.BillnumberID AND E.RelativeProductRowID = F.RelativeProductRowID 
                        INNER JOIN Bas_Procedure P ON A.ProcedureId = P.ProcedureId
                        LEFT JOIN Bas_Employee G ON A.EID = G.EID
                        LEFT JOIN Bas_WorkGroup H ON A.WorkGroupID = H.WorkGroupID
                        LEFT JOIN Bas_Ptype_Unit I ON I.UID = A.MUID
                        Where F.ID = @ID AND B.IfAudit IN (1,4) 
                        UNION ALL
                        SELECT A.ID,A.BillNumberID,A.MReportQty,A.MConcessionQty,A.MQualifiedQty,A.EID,A.WorkGroupID,A.ReportHour,A.PricingType,A.ReportType,B.BillDate,B.BillCode,A.ProcedureID,P.FullName,
                        G.FullName as EFullName,H.FullName as WorkGroupFullName,I.FullName AS Unit
                        FROM Bill_SelfMadeTicketBill A
                        INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_Product F ON A.FromBillNumberID = F.BillNumberID AND A.FromBillID = F.ID AND A.FromBillType = F.BillType
                        LEFT JOIN Bas_Procedure P ON A.ProcedureId = P.ProcedureId
                        LEFT JOIN Bas_Employee G ON A.EID = G.EID
                        LEFT JOIN Bas_WorkGroup H ON A.WorkGroupID = H.WorkGroupID
                        LEFT JOIN Bas_Ptype_Unit I ON I.UID = A.MUID
                        Where F.ID = @ID AND B.IfAudit IN (1,4) 
                        ORDER BY BillDate DESC,ID DESC
                        ", qparams).ToList();

                    // Lists handovers reached through the dispatch and task procedure flows.
                    // FromProcedureID carries the task procedure flow row ID, so the client can
                    // match each handover to a procedure.
                    result.handoverDetails = context.Query<SelfMadeHandOverDetailToApp>(@"
                        SELECT C.ID,C.BillNumberID,C.ReceiveQty,E.ID AS FromProcedureID
                        FROM Bill_SelfMadeHandOverBill C 
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON C.FromBillNumberID = D.BillNumberID AND C.FromBillID = D.ID AND C.FromBillType = D.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_ProcedureFlow E ON D.FromBillNumberID = E.BillNumberID AND D.FromBillID = E.ID AND D.FromBillType = E.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_Product F ON E.BillNumberID = F.BillnumberID AND E.RelativeProductRowID = F.RelativeProductRowID 
                        Where F.ID = @ID
                        ", qparams).ToList();

                    // Receipt rows come either straight from the task product row or through a
                    // dispatch bill. Both branches keep only Draft 0 and RedWord 0 bills. DISTINCT
                    // removes identical rows found by both branches.
                    List<SelfMadeReceiveDetailToApp> ReceiveDetail = context.Query<SelfMadeReceiveDetailToApp>(@"
                        SELECT DISTINCT A.ID,A.* FROM
                        (SELECT A.ID,B.BillDate,B.BillCode,A.BillNumberID,B.PostTime,A.Qty,A.FinishType,A.ProductType,A.PID,A.Remarks,P.FullName,B.Explain,A.ShareRate,A.KID,K.FullName as KFullName,A.UID,U.FullName AS Unit,P.UserCode,P.WithPic
                        FROM Bill_SelfMadeReceiveBill_Product A 
                        INNER JOIN Bas_Ptype P ON A.PID = P.PID
                        INNER JOIN Bill_SelfMadeIndex B ON A.BillNumberID = B.BillnumberID AND A.BillType = B.BillType 
                        INNER JOIN Bill_SelfMadeTaskBill_Product C ON A.TaskBillNumberID = C.BillNumberID AND A.TaskBillID = C.ID AND A.TaskBillType = C.BillType
                        LEFT JOIN Bas_Stock K ON K.KID = A.KID
                        LEFT JOIN Bas_Ptype_Unit U ON U.UID = A.UID
                        Where B.Draft = 0 AND B.RedWord = 0 AND C.ID = @ID
                        UNION ALL
                        SELECT A.ID,B.BillDate,B.BillCode,A.BillNumberID,B.PostTime,A.Qty,A.FinishType,A.ProductType,A.PID,A.Remarks,P.FullName,B.Explain,A.ShareRate,A.KID,K.FullName as KFullName,A.UID,U.FullName AS Unit,P.UserCode,P.WithPic
                        FROM Bill_SelfMadeReceiveBill_Product A 
                        INNER JOIN Bas_Ptype P ON A.PID = P.PID
                        INNER JOIN Bill_SelfMadeIndex B ON A.BillNumberID = B.BillnumberID AND A.BillType = B.BillType 
                        INNER JOIN Bill_SelfMadeDispatchBill C ON A.FromBillNumberID = C.BillNumberID AND A.FromBillID = C.ID AND A.FromBillType = C.BillType
                        INNER JOIN Bill_SelfMadeTaskBill_Product D ON C.FromBillNumberID = D.BillNumberID AND C.FromBillID = D.ID AND C.FromBillType = D.BillType
                        LEFT JOIN Bas_Stock K ON K.KID = A.KID
                        LEFT JOIN Bas_Ptype_Unit U ON U.UID = A.UID
                        Where B.Draft = 0 AND B.RedWord = 0 AND D.ID = @ID) A
                        ", qparams).ToList();

                    List<SelfMadeReceiveBillToApp> Receives = new List<SelfMadeReceiveBillToApp>();
                    foreach(SelfMadeReceiveDetailToApp item in ReceiveDetail)
                    {
                        // Groups detail rows by receipt BillNumberID. The first row seen for a
                        // receipt supplies the header fields, including Unit.
                        SelfMadeReceiveBillToApp Receive = Receives.Find((t)=>{return t.BillNumberID == item.BillNumberID;});
                        // Picture URLs are set on detail rows before grouping, so the Details
                        // lists built below already carry them.
                        if(item.WithPic == 1)
                        {
                            item.ImageUrl = billUISearchUtils.GetImageUrl(item.PID);
                        }
                        // A header is added only when no receipt with this number exists yet. A
                        // detail whose BillNumberID is 0 or less adds a new header every time.
                        if(Receive == null || Receive.BillNumberID <=0)
                        {
                            Receives.Add(new SelfMadeReceiveBillToApp()
                            {
                                BillNumberID = item.BillNumberID,
                                BillCode = item.BillCode,
                                Explain = item.Explain,
                                PostTime = item.PostTime,
                                Unit = item.Unit,
                                BillDate = item.BillDate
                            });
                        }
                    }
                    foreach(SelfMadeReceiveBillToApp item in Receives)
                    {
                        // Per receipt, Qty sums all rows. FinishType 0, 1 and 2 feed ZPQty, CPQty
                        // and FPQty, and the Main* totals repeat that split for ProductType 1
                        // only. Rows (FinishType 0, ProductType 1, Qty 5) and (FinishType 1,
                        // ProductType 0, Qty 2) give Qty 7, ZPQty 5, CPQty 2, MainZPQty 5 and
                        // MainCPQty 0.
                        item.Details = ReceiveDetail.Where((t)=>{return t.BillNumberID == item.BillNumberID;}).ToList();
                        item.SubProducts = item.Details.Where((t)=>{return t.ProductType == 0;}).ToList();
                        item.Qty = item.Details.Sum((t)=>{return t.Qty;});
                        item.ZPQty = item.Details.Where((t)=>{return t.FinishType == 0;}).Sum((t)=>{return t.Qty;});
                        item.CPQty = item.Details.Where((t)=>{return t.FinishType == 1;}).Sum((t)=>{return t.Qty;});
                        item.FPQty = item.Details.Where((t)=>{return t.FinishType == 2;}).Sum((t)=>{return t.Qty;});
                        item.MainZPQty = item.Details.Where((t)=>{return t.FinishType == 0 && t.ProductType == 1;}).Sum((t)=>{return t.Qty;});
                        item.MainCPQty = item.Details.Where((t)=>{return t.FinishType == 1 && t.ProductType == 1;}).Sum((t)=>{return t.Qty;});
                        item.MainFPQty = item.Details.Where((t)=>{return t.FinishType == 2 && t.ProductType == 1;}).Sum((t)=>{return t.Qty;});
                        
                        // The summary text covers at most the first two ProductType 0 rows, as
                        // "Name: qty unit,Name2: qty unit". Further rows stay in SubProducts but
                        // not in the text.
                        if(item.SubProducts != null && item.SubProducts.Count > 0)
                        {
                            item.SubProduct = item.SubProducts[0].FullName + ": " + item.SubProducts[0].Qty.ToTrimEnd() + item.SubProducts[0].Unit;
                            if(item.SubProducts.Count > 1)
                            {
                                item.SubProduct =item.SubProduct + ","+item.SubProducts[1].FullName + ": " + item.SubProducts[1].Qty.ToTrimEnd() + item.SubProducts[1].Unit;
                            }
                        }
                        else
                        {
                            item.SubProduct = "";
                        }
                    }
                    result.receiveDetails = Receives;
                    // Picture URLs are also added to the loaded bill's product and detail rows,
                    // for goods flagged WithPic 1.
                    foreach (var item in result.Products)
                    {
                        if (item.WithPic == 1)
                        {
                            item.ImageUrl = billUISearchUtils.GetImageUrl(item.PID);
                        }
                    }
                    foreach (var item in result.Details)
                    {
                        if (item.WithPic == 1)
                        {
                            item.ImageUrl = billUISearchUtils.GetImageUrl(item.PID);
                        }
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                // Every failure, including SQL errors in the queries above, is logged and then
                // reported as "bill does not exist or has been deleted".
                Log.Log(LogLevel.Error, e.Message, e);
                throw new Exception("单据不存在或者被删除！");
            }
        }

        #endregion
        #region GetBillCode
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Bill code generation is left entirely to the public service.
            return PublicAppService.GetBillCode(bill);
        }
        #endregion 
        #region GetPTypeDetailsAfterChoose 单据体选择商品后，返回商品信息
        /// <summary>
        /// 单据体选择商品后，返回商品信息
        /// </summary>
        /// <param name="inSearchPType">商品列表及新增的数量</param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns goods details for the chosen rows. Quantities come from the service, based
            // on the amounts in the input.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        #endregion

        #region 获取自制单相关物料
        [WebMethod]
        public List<OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // ifGetLastMatr is passed through so the helper can bring back the materials used last
            // time.
            return billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr,inSearchPType);
        }
        #endregion
        #region 获取自制单相关工序
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetPTypeProcedures(BillType billtype, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Returns the procedures tied to the given goods for the bill type.
            return billUISearchUtils.GetPTypeProcedures(billtype, inSearchPType);
        }
        #endregion
        #region 获取自制单相关工序
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetProcedures(BillType billtype, int ProcedureFlowID, List<InSearchPtypeMaterialDto> inSearchPType)
        {
            // Like GetPTypeProcedures, but narrowed to one procedure flow by ProcedureFlowID.
            return billUISearchUtils.GetProcedures(billtype, ProcedureFlowID, inSearchPType);
        }
        #endregion
        #region 获取自制单选择的工序信息
        [WebMethod]
        public List<OutSearchPtypeProcedureDto> GetProcedureAfterChoose(List<int> ProcedureID)
        {
            // Fills in details for procedures the user picked in the selector.
            return billUISearchUtils.GetProcedureAfterChoose(ProcedureID);
        }
        #endregion
        #region 获取仓位商品的库存信息
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid,BillType billtype=0)
        {
            // When the client omits billtype, it defaults to 0 and is passed on as-is.
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        #endregion

        #region 保存后刷新界面
        //保存后刷新界面
        [WebMethod]
        public SelfMadeTaskOrderIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the page's BillNumberId but calls NewBill, the same call Initialize makes for
            // a new bill, so the client gets a blank bill back.
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            var dto = new LoadBillInputDto() { BillNumberID = base.pageParams.BillNumberId, BillType = BillTypes };
            var inputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillTypes);
            return manager.NewBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto);
        }
        #endregion

        #region 审核

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeTaskOrderIndex_SaveDto dto)
        {
            ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
            // An ImportType of 0 is replaced with -999 before mapping. Any other value is kept.
            if (dto.ImportType == 0)
            {
                dto.ImportType = -999;
            }
            var inputDto = new DefaultBillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>(dto, BillTypes);
            // Audit always saves as audited, stamping the current time and the session EID. Save
            // does this only when the client sets IfAudit to 1.
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = SessionManager.EID;
            var result = manager.Save<SelfMadeTaskOrderIndex_SaveDto>(inputDto);
            // Same dispatch step as in Save, minus the IfAudit test, because every call here is an
            // audit.
            if (UserConfigSetting.madetaskapprovedworkbill && result.Result != null && result.Result.BillNumberid > 0)
            {
                var dispatchResult =this.appSerivce.GenerateSelfMadeDispatchBill(result.Result.BillNumberid,1, false);
                if (dispatchResult.Result.State != BillHandleState.Error)
                {
                    result.Result.Message = result.Result.Message +"\r\n" + dispatchResult.Result.Message;
                }
            }
            return result;
        }
        #endregion

        #region 反审核
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ReturnAudit(long BillNumberID)
        {
            var result = new ResultInfo();
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters qparams = new SqlDbParameters();
                    qparams.Add("@billNumberID", BillNumberID);
                    qparams.Add("@billType", (int)BillTypes);
                    // The procedure reports through two output parameters: a result code, where 0
                    // means success, and a message.
                    qparams.AddOutParams("@intReturnValue", 0, DbType.Int32); //执行结果值
                    qparams.AddOutParams("@strMsg", "", DbType.String); //返回结果说明
                    context.Execute("GP_SelfMadeTaskBill_ReturnAudit", qparams, context.Transaction, default(int?), CommandType.StoredProcedure);
                    int intReturnValue = qparams.Get<int>("@intReturnValue");
                    string strMsg = qparams.Get<string>("@strMsg");
                    // A nonzero code returns FAILURE with the procedure's own message. Nothing is
                    // logged and no operation log is written.
                    if (intReturnValue != 0)
                    {
                        result.Code = "FAILURE";
                        result.Msg = strMsg;
                        return result;
                    }
                }
                //单据反审核完成后，记录操作日志
                BillOperationLogHandler.RecordBillOperationLog((Int64)BillNumberID, (int)BillType.SELFMADE_TASKBILL_VCHTYPE,
                   "dbo.Bill_SelfMadeOrderIndex", true, BillOperationType.ReverseAudit);
                // Success is reported only after the reverse-audit log entry is recorded, once the
                // database context has been disposed.
                result.Success("");
                return result;
            }
            catch (Exception e)
            {
                // Exceptions do not propagate. The message goes back to the client in a FAILURE
                // result.
                IocInstance.Log.Error(e);
                result.Code = "FAILURE";
                result.Msg = e.Message;
                return result;
            }
        }
        #endregion

        #region 加载对应选择器
        /// <summary>    
        /// 获取单据预约明细数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns the selector load URL for the given bill type from the shared selector
            // service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
        #region 获取BaseInfo基础数据的汇总信息
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns summary data for the given base-info type and ID.
            return PublicAppService.GetBaseData(typeid, type);
        }
        #endregion

        #region GetBillinfo
        /// <summary>
        /// 通过code获取billinfo
        /// </summary>
        /// <param name="billcode"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetBillinfo(string billcode)
        {
            // Looks up bill info by bill code.
            return PublicAppService.GetBillinfo(billcode);
        }
        #endregion

        #region BillReceivePatch_GetExistPromotionData
        /// <summary>
        /// 进销差价勾选厂家促销时,判断是否存在送货数量=0 并且 厂家促销差价率<>0 的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // Checks for rows with zero delivered quantity and a nonzero manufacturer promotion
            // rate.
            return PublicAppService.GetExistPromotionData();
        }
        #endregion

        #region  获取商品的主界面信息
        //获取商品的主界面信息
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Returns main-screen stock, cargo and account data for the listed goods under the
            // header settings.
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        #endregion

        #region 获取成本价
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Cost price for the goods in the given warehouse, at the given quantity.
            return this.PublicAppService.GetCostPrice(PID, KID, Qty);
        }
        #endregion
        #region 获取单据抬头自定义字段信息
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Returns the custom header fields defined for the bill type.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion

        #region GetBillAssist 根据单据含义选项获取单据相关默认信息
        /// <summary>
        /// 根据单据含义选项获取单据相关默认信息
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Returns the default bill values that match the given option.
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion
        
      #region 修改单据---新增单据
      /// <summary>
      /// 修改单据---新增单据
      /// </summary>
      /// <returns></returns>
      [WebMethod]
      public SelfMadeTaskOrderIndex_LoadBillDto GetNewBillData(HashObject param)  
      {
          // Always builds a blank bill with number 0. param is not passed to the manager.
          ISelfMadeBillManager manager = base.Resolve<ISelfMadeBillManager>();
          var dto = new LoadBillInputDto() { BillNumberID = 0, BillType = BillTypes };
          var inputDto = new DefaultLoadBillObjectMapper<LoadBillInputDto>(dto, BillTypes);  
          return manager.NewBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(inputDto);
        }
       #endregion

        #region 获取上一张单据或下一张单据的信息
        //初始化需调用该方法获得最后一张单据的单号，从而加载单据显示
        //获取上一张单据或下一张单据的信息
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {

           // 需要获取单号
           long billNumberID = param.GetValue<long>("billNumberID", -1);
            //获取上一条(-1)或者下一条(1)
            int falg = param.GetValue<int>("falg", 1);
            // With no values sent, billNumberID is -1, falg is 1 and IsIni is false.
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }
        #endregion


        #region DeleteBill 删除指定单据
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            ResultInfo result = new ResultInfo();
            BillDeleteService service = new BillDeleteService();
            // A bill that is already gone is reported as SUCCESS with an explanatory message, so a
            // repeated delete does not show as an error.
            if (!service.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }
            // Fails with a permission message when the delete limit is off or the billtype is not
            // this page's type. A request for another bill type always gets this message.
            if (!Config.LimitSetting.LIMIT_SELFMADETASK_BILL_DELETE || billtype != (int)BillTypes)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“生产任务删除”的权限！";
                return result;
            }
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The history copy and the delete run in one transaction, so a failed delete
                    // also rolls back the history row.
                    context.BeginTransaction();
                    service.InsertHistoryBill(billnumberid, (int)billtype, billcode, 0, 0, SessionManager.EID, context);
                    SqlDbParameters qparams = new SqlDbParameters();
                    qparams.Add("@billnumberid", billnumberid);
                    qparams.Add("@billtype", (int)billtype);
                    qparams.Add("@OperatoreId", SessionManager.EID);
                    qparams.Add("@Ip", BillOperationLogHandler.GetIP());
                    // Return code 0 commits. -1 means the bill has already been used by another
                    // bill and rolls back. Any other code rolls back with a general failure
                    // message.
                    int returnValue = context.ExecuteReturnValueProcedure("Gp_DelManufactureOrderBill", qparams, context.Transaction);
                    if (returnValue == 0)
                    {                       
                        result.Msg = "单据删除成功！";
                        result.Code = "SUCCESS";
                        context.Commit();
                    }
                    else if (returnValue == -1)
                    {
                        context.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据已被调用过，不能删除！";
                    }
                    else
                    {
                        context.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据删除失败！";
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception rolls back, including one from InsertHistoryBill, and is
                    // logged. The caller gets a general failure result, not an exception.
                    context.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    return result;
                }
            }
        }
        #endregion
       
      #region 根据商品pid集合来获取该商品在相应的仓库下的库存数量和虚仓数量信息
        /// <summary>
        /// 根据商品pid集合和kid集合获取商品在相应仓库下的库存信息和虚仓信息
        /// </summary>
        /// <param name="ptypeList">PID和KID序列化的对象</param>
        /// <returns></returns>
        [WebMethod]
      public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Returns stock and virtual stock for each PID and KID pair through the service's
            // all-stocks variant.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
        }
        #endregion

      #region 仅获取商品库存
      /// <summary>
    /// 根据商品pid集合和kid集合获取商品在相应仓库下的库存信息
    /// </summary>
    /// <param name="ptypeList">PID和KID序列化的对象</param>
    /// <returns></returns>
      [WebMethod]
      public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
      {
          // Same as above but stock quantities only, without virtual stock.
          return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
      }
      #endregion
        #region 根据生产任务生成成品领料单
        [WebMethod]
        public BillResultOutput GenerateSelfMadeDispatchBill(long billnumberID)
        {
            // The second argument is 1 or 0 depending on madetaskauditedworkbill. Save and Audit
            // always pass 1 when they generate.
            return appSerivce.GenerateSelfMadeDispatchBill(billnumberID, UserConfigSetting.madetaskauditedworkbill ? 1 : 0, false);
        }
        #endregion
        #region 根据生产任务生成委外工票
        [WebMethod]
        public BillResultOutput GenerateSelfMadeTicketBill(long billnumberID)
        {
            // The false flag is passed as is, the same value Save and Audit pass as the last
            // argument of the dispatch call.
            return appSerivce.GenerateSelfMadeTicketBill(billnumberID, false);
        }
        #endregion
        #region 检查委外工票
        [WebMethod]
        public ResultOutput CheckGenSelfMadeTicketBill(int billNumberID)
        {
            // The Check* methods take an int bill number and widen it to long. Numbers beyond int
            // range cannot reach them, although other methods accept long.
            return appSerivce.CheckGenSelfMadeTicketBill((long)billNumberID);
        }
        #endregion
        #region 检查自制材料出库单
        [WebMethod]
        public ResultOutput CheckGenSelfMadeMaterialBill(int billNumberID)
        {
            return appSerivce.CheckGenSelfMadeMaterialBill((long)billNumberID);
        }
        #endregion
        #region 检查自制材料退还单
        [WebMethod]
        public ResultOutput CheckGenSelfMadeMaterialBackBill(int billNumberID)
        {
            return appSerivce.CheckGenSelfMadeMaterialBackBill((long)billNumberID);
        }
        #endregion
        #region 检查自制入库单
        [WebMethod]
        public ResultOutput CheckGenSelfMadeReceiveBill(int billNumberID)
        {
            return appSerivce.CheckGenSelfMadeReceiveBill((long)billNumberID);
        }
        #endregion
        #region 检查委外送货单
        [WebMethod]
        public ResultOutput CheckGenSelfMadePQSendBill(int billNumberID)
        {
            return appSerivce.CheckGenSelfMadePQSendBill((long)billNumberID);
        }
        #endregion
        #region 检查自制工序转移
        [WebMethod]
        public ResultOutput CheckGenSelfMadeDispatchBill(int billNumberID)
        {
            return appSerivce.CheckGenSelfMadeDispatchBill((long)billNumberID);
        }
        #endregion
        #region 获取商品信息
        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            // Returns goods information for a single PID.
            return PublicAppService.GetPTypeInfo(PID);
        }
        #endregion
    }
    #endregion

}
