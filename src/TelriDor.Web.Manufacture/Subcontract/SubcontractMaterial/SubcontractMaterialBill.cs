/*
 * Serves the web page for one bill type, a subcontract material bill. The page loads, creates,
 * saves, passes, audits and un-audits that bill, and answers the grid's lookups for goods, stock,
 * cargo space, codes and neighbouring bills. Initialize picks one of three ways to fill
 * Context["Bill"] and publishes the user's feature switches to the page. Most web methods pass
 * straight through to the shared IPublicAppService or BillUISearchUtil held by the instance.
 * GetDefaultCargo and CanAllModify query the database themselves. CanAllModify chains checks that
 * stop at the first failure and returns the refusal text.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BillPublicService = TelriDor.Web.BillPublicService;
namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterial
{
    /// <summary>
    /// Requires a logged-in user, and SubcontractMaterialBillLimitValidator must grant the SeePage
    /// power item before any page or web method is served.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SubcontractMaterialBillLimitValidator), SubcontractMaterialBillPagePowerItem.SeePage)]
    public class SubcontractMaterialBill : BillBaseController<SubcontractMaterialBillPageParams>, IBillPages
    {
        /// <summary>
        /// Created once in the constructor; GetPTypeMaterials uses it for goods material-list
        /// lookups.
        /// </summary>
        protected BillPublicService.UIServices.BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Fixed to the subcontract material bill type; every mapper, load and SQL parameter in
        /// this class takes its bill type from here.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE; }
        }

        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Resolved in the constructor, so it is ready before Initialize generates a bill from a
        /// task or loads one for full modification.
        /// </summary>
        public ISubcontractMaterialAppService appSerivce { get; }

        /// <summary>
        /// Runs the base initialization first, then fills Context["Bill"] in one of three ways,
        /// then adds the display flags the client script reads.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Defaults to false, so only the task-generated branch below can ask the page to
            // recalculate formulas on first load.
            Context["FirstRefreshFormula"] = false;


            var billMana = Resolve<ISubcontractBillManager>();
            // One load mapper with the page's bill id serves both the existing-bill and the
            // new-bill branches.
            var load = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = this.BillTypes }, this.BillTypes);
            // A positive id means an existing bill. For example, an id of 0 with
            // IsSubcontractTaskGenBill false falls through to a blank new bill.
            if (pageParams.BillNumberId > 0)
            {
                // When ModifyAuditBill is 0 the bill is loaded normally. Any other value loads it
                // through LoadAllModifyBill in its full-modification form.
                if (pageParams.ModifyAuditBill == 0)
                {
                    Context["Bill"] = billMana.LoadBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(load);
                }
                else
                {
                    Context["Bill"] = LoadAllModifyBill(pageParams.BillNumberId);
                }

            }
            else if (pageParams.IsSubcontractTaskGenBill)
            {
                // A bill generated from a subcontract task takes the user's formula-recalc
                // setting, so its computed fields can be refreshed when the page first opens.
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                Context["Bill"] = appSerivce.GenSubcontractMaterialBill(pageParams.FromBillNumberId);
            }
            else
            {
                Context["Bill"] = billMana.NewBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(load);
            }
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods number, production date and valid date columns each show only when the user
            // setting is on and the public service also allows date/goods-number costing. Both
            // must be true.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // Value=label pairs for the serial-number print option, from 0 up to 10 per row,
            // separated by commas.
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
            Context["MonthProcDate"] = StypeMonthProcSetting.MonthProcDate;
        }
        /// <summary>
        /// Resolves the shared services once per controller instance. Initialize and the web
        /// methods depend on them being set here.
        /// </summary>
        public SubcontractMaterialBill()
        {


            PublicAppService = Resolve<BillPublicService.Common.IPublicAppService>();
            billUISearchUtils = new BillPublicService.UIServices.BillUISearchUtil();



            appSerivce = Resolve<ISubcontractMaterialAppService>();
        }

        /// <summary>
        /// Audit-pass path: wraps the posted bill in a pass mapper for this bill type and lets
        /// IPassVchManager save it. The operation is logged as AuditedPass.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Pass(SubcontractMaterialBillIndex_SaveDto dto)
        {
            var mana = Resolve<IPassVchManager>();
            var map = new PassBillObjectMapper<SubcontractMaterialBillIndex_SaveDto>(dto, this.BillTypes);
            return mana.SavePass<SubcontractMaterialBillIndex_SaveDto>(map);
        }

        /// <summary>
        /// Plain save through the subcontract bill manager, logged as a Modify operation. The
        /// result object carries the manager's outcome back to the page.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SubcontractMaterialBillIndex_SaveDto dto)
        {
            var billMana = Resolve<ISubcontractBillManager>();
            var save = new DefaultBillObjectMapper<SubcontractMaterialBillIndex_SaveDto>(dto, this.BillTypes);
            return billMana.Save(save);
        }


        /// <summary>
        /// Reloads an existing bill by id with the same manager and mapper shape that Initialize
        /// uses for the normal branch.
        /// </summary>
        [WebMethod]
        public SubcontractMaterialBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            var mana = Resolve<ISubcontractBillManager>();
            var load = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = billnumberID, BillType = this.BillTypes }, this.BillTypes);
            return mana.LoadBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(load);
        }


        /// <summary>
        /// Submits the bill to the subcontract auditing manager. No operation-log attribute is
        /// attached here, unlike Pass and Save.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(SubcontractMaterialBillIndex_SaveDto buyBill)
        {
            var mana = Resolve<ISubcontractBillAuditingManager>();
            var download = new DefaultBillObjectMapper<SubcontractMaterialBillIndex_SaveDto>(buyBill, this.BillTypes);
            return mana.Auditing(download);
        }

        /// <summary>
        /// Builds revoke parameters from the posted bill's id and type, then hands them to the
        /// shared auditing provider. The operation is logged as ReverseAudit.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractMaterialBillIndex_SaveDto enity)
        {
            var auditType = new TelriDor.Web.Models.Auditing.RevokeAuditParams();
            auditType.BillnumberID = enity.BillNumberID;
            auditType.BillType = enity.BillType;
            // The operator id comes from the session, not from the posted entity.
            auditType.EID = SessionManager.EID;
            return Resolve<BillPublicService.Auditing.IBillAuditingProvider>().RevokeAuditBill(auditType);
        }

        /// <summary>
        /// 委外补料单，根据来单拉出BOM单明细
        /// </summary>
        [WebMethod]
        public SubcontractMaterialBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs, string DetailIDs)
        {
            // Passes the source bill ids and detail ids through as strings, with the bill type
            // cast to int.
            var service = Resolve<ISubcontractMaterialAppService>();
            return service.LoadTaskBill(billnumberIDs, (int)this.BillTypes, DetailIDs);
        }


        [WebMethod]
        public string GetBillCode(BillPublicService.Common.Dto.BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// Builds a new-bill result through ISelfMadeBillManager, keyed by the page's original
        /// BillNumberId and this bill type.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractMaterialBillIndex_LoadBillDto RefreshUIAfterSave(BillPublicService.Common.Dto.BillHeaderDto refreshparams)
        {
            var billMana = Resolve<ISelfMadeBillManager>();

            var param = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);

            return billMana.NewBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(param);
        }

        /// <summary>
        /// Looks up the load URL for the given bill type through the selector utilities.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public System.Collections.Generic.List<TelriDor.Web.BillPublicService.Common.Dto.OutSearchPTypeDto> GetPTypeDetailsAfterChoose(TelriDor.Web.BillPublicService.Common.Dto.InSearchPTypeDto inSearchPType)
        {
            return this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取商品物料表
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillPublicService.UIServices.Dtos.OutSearchPtypeMaterialDto> GetPTypeMaterials(BillType billtype, int ifGetLastMatr, List<BillPublicService.UIServices.Dtos.InSearchPtypeMaterialDto> inSearchPType)
        {
            return this.billUISearchUtils.GetPTypeMaterials(billtype, ifGetLastMatr, inSearchPType);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillPublicService.Common.Dto.CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = default(BillType))
        {
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 在商品表格中多选商品，查询多种商品的账存数量,仓库账存数量
        /// 若是计重商品，则显示所有辅助数量
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillPublicService.Common.Dto.PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<BillPublicService.Common.Dto.PtypeStockDto> ptypeList)
        {
            // The first item's IsProduct flag picks the query for the whole list, so the list must
            // hold at least one item. Product lists use the all-stocks variant; other lists call
            // the plain variant with false as its second argument.
            if (ptypeList[0].IsProduct)
            {
                return this.PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(ptypeList);
            }
            else
            {
                return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
            }
        }

        /// <summary>
        /// 获取商品单价
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return this.PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 获取默认分仓库的默认货位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillPublicService.Common.Dto.CargoStockDto GetDefaultCargo(int kid)
        {
            // Default cargo space for a warehouse: the row in Bas_cargotype whose Kid matches and
            // IsDefault is 1. The kid is passed as a query parameter.
            var sql = "SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {                
                // Returns null when the warehouse has no default cargo space, and the first row
                // when it has several.
                return db.Query<BillPublicService.Common.Dto.CargoStockDto>(sql, new { kid = kid }).FirstOrDefault();
            }
            
        }

        [Galbenia.Web.Ajax.WebMethod]
        public List<BillPublicService.Common.Dto.GoodsNumberDto> GetGoodsNumberDataSource(BillPublicService.Common.Dto.GoodsNumberDto param)
        {
            return this.PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 获取单据是否存在促销
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return this.PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取商品主表数据,个性化设置和账存信息和仓位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillPublicService.Common.Dto.OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<BillPublicService.Common.Dto.InSearchPTypeListInput> dto, BillPublicService.Common.Dto.BillHeaderDto param)
        {
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取序列号商品 用于序列号条码生码
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillPublicService.Common.Dto.SerialPtypeDto> GetSerialPtypeData(BillPublicService.Common.Dto.SerialPtypeSearchDto serialin)
        {
            return this.PublicAppService.GetSerialPtypeData(serialin);
        }


        [WebMethod]
        public BillPublicService.Common.Dto.EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }


        /// <summary>
        /// 在商品表格中多选商品，查询多种商品的账存数量,仓库账存数量
        /// </summary>
        [WebMethod]
        public List<BillPublicService.Common.Dto.PtypeStockDto> MultGoodsStocksQTY(List<BillPublicService.Common.Dto.PtypeStockDto> ptypeList)
        {
            // Same first-item rule as MultGoodsStocksQTYAndVirtualStockQty: ptypeList[0].IsProduct
            // picks the all-stocks query for product lists and the plain query otherwise.
            if (ptypeList[0].IsProduct)
            {
                return this.PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                return this.PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }

        [WebMethod]
        public BillPublicService.Common.Dto.BillAssist GetBillAssist(BillPublicService.Common.Dto.BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取类别码数据
        /// </summary>
        [WebMethod]
        public List<BillPublicService.Common.Dto.PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return this.PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public List<BillPublicService.Common.Dto.BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }


        /// <summary>
        /// 判断单据是否有过月处理
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public long CkeackBillIfMonthProc(long BillNumberID, int BillType)
        {
            return PublicAppService.CkeackBillIfMonthProc(BillNumberID, BillType);
        }

        /// <summary>
        /// 切换账套的时候，加载数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractMaterialBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // Always produces a blank bill: BillNumberID is fixed at 0 instead of taking the
            // page's id. This gives fresh data after the account set changes.
            var billMana = Resolve<ISelfMadeBillManager>();

            var loadInput = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);

            return billMana.NewBill<SubcontractMaterialBillIndex_LoadBillDto, LoadBillInputDto>(loadInput);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: a bill id of -1, a falg of 1 and IsIni false.
            // The values are then passed with the bill type to the public service.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var lastFalg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, lastFalg, isIni);
        }

        /// <summary>
        /// Returns an empty string when the bill may be fully modified, otherwise the first refusal
        /// message. The checks run in order: the bill exists and was not generated from another
        /// bill, the bill date is in the current period, the bill date is not before the business
        /// freeze, and every item uses costing method 0 or 2.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Every later check runs only while msg is still empty, so the first failing check's
            // message is the one returned.
            var msg = string.Empty;
            try
            {

                var sql = string.Empty;
                if (msg == string.Empty)
                {
                    sql = "SELECT billdate,importtype FROM Bill_SubcontractIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    // startdate and frozendate start at now only so they are assigned. billdate is
                    // read from the bill row before any date comparison.
                    DateTime startdate = DateTime.Now, frozendate = DateTime.Now, billdate;
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", billnumberId);
                        parameters.Add("@billtype", this.BillTypes);
                        var pc = db.SelectFirstRow(sql, parameters);
                        // No row for this id and bill type ends the method at once with "bill does
                        // not exist".
                        if (pc == null) return "单据不存在！";
                        // An importtype of -609 ends the method with a refusal. The message names
                        // the source bill's code, found by joining the bill to its
                        // FromBillNumberID/FromBillType row in the same table.
                        if (Convert.ToInt32(pc["importtype"]) == -609)
                        {
                            sql = "SELECT b.billcode FROM Bill_SubcontractIndex a inner join Bill_SubcontractIndex b on a.frombillnumberid=b.billnumberid and a.FromBillType=b.billtype WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype ";
                            object o = db.QueryFirstOrDefault(sql, parameters).billcode;
                            msg = string.Format("本单由委外完工验收单【{0}】生成，不能全面修改!", o);
                            return msg;
                        }
                        billdate = Convert.ToDateTime(pc["billdate"]);
                    }
                    #region 判断是否本期内单据
                    // Reads the start date of the period marked '本期' for the user's SID. A bill
                    // dated before it is refused.
                    sql = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@SID", UserInfoSetting.SID);
                        var pc = db.SelectFirstRow(sql, parameters);
                        // If no period row exists, pc is null and this line throws. The catch
                        // below then returns the exception text as the refusal.
                        startdate = Convert.ToDateTime(pc["startdate"]);
                    }
                    if (billdate < startdate)
                    {
                        msg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }
                    #endregion
                    #region 检查业务冻结
                    if (msg == string.Empty)
                    {
                        // HAVING drops the single aggregate row when no frozen date exists, so the
                        // query returns no row in that case.
                        sql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {

                            var pc = db.SelectFirstRow(sql);
                            // No row becomes an empty HashObject, so Count is 0 and the freeze
                            // comparison is skipped. Only a bill dated strictly before the latest
                            // freeze date is refused.
                            if (pc == null) pc = new HashObject();
                            if (pc.Count != 0)
                            {
                                frozendate = Convert.ToDateTime(pc["frozendate"]);
                                if (billdate < frozendate)
                                {
                                    msg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }


                        }
                    }
                    #endregion

                    #region 检查移动加权以外的商品
                    if (msg == string.Empty)
                    {

                        // Collects up to three names from each of the two detail tables (up to six
                        // in all) whose costing method is not 0 or 2. The names are joined with
                        // tabs and trimmed. An empty result means every item passed.
                        sql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)
                                    SELECT @a=''
                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                        Union All
	                                    SELECT TOP 3 b.FullName  FROM Bill_SubcontractReceiveBill_Product a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a
                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))
                                   SELECT @a FullName
                                    ";
                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var parameters = new SqlDbParameters();
                            parameters.Add("@billnumberid", billnumberId);
                            parameters.Add("@billtype", this.BillTypes);
                            // The batch always ends by selecting one FullName value, so a row
                            // normally comes back. The null guard keeps a missing row from failing
                            // the check.
                            var pc = db.SelectFirstRow(sql, parameters);
                            if (pc == null) pc = new HashObject();
                            if (pc.Count != 0)
                            {
                                var ptypeName = string.Empty;
                                ptypeName = Convert.ToString(pc["fullname"]);
                                // A non-empty name list means at least one item uses another
                                // costing method. The names appear in the refusal text.
                                if (ptypeName != "")
                                {
                                    msg = "单据中存在不是移动加权/全月平均的商品【" + ptypeName + "】等，不能全面修改!";
                                }

                            }


                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any database or conversion error is turned into its message and returned as the
                // refusal, so the caller never receives an exception from this method.
                msg = ex.Message;
            }
            // An empty string here means every check passed and full modification is allowed.
            return msg;
        }

        /// <summary>
        /// Loads the bill in its full-modification form for this bill type. Initialize also calls
        /// it when ModifyAuditBill is non-zero.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractMaterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberID)
        {

            return appSerivce.LoadAllModifyBill(billnumberID, this.BillTypes);
        }
    }
}
