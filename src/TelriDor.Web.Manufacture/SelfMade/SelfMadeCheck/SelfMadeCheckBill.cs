/*
 * Runs the self-made stock check bill page. Initialize loads the bill named by the page
 * parameters, or builds a new one, through ISelfMadeBillManager. It puts that bill into Context
 * along with column-visibility and feature flags for the page template. The [WebMethod] members
 * are called from the page afterwards. Save, Auditing, LoadBill and the refresh and new-bill
 * methods go through the bill managers, and most lookup methods pass their arguments straight to
 * the IPublicAppService resolved in the constructor. GridColumnsConfig turns per-operator grid
 * rights into column states. DeleteBill checks existence and the delete right, then removes a
 * draft inside one database transaction.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeCheck
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Config;
    using TelriDor.Web.Manufacture.Core.Application;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.DbConnection;
    using TelriDor.Web.FrameWorks.ControlsEx;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.LoadBill;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.Logger.BillOperationLog;
    using DbType = System.Data.DbType;

    /// <summary>
    /// 自制品盘点单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeCheckBillLimitValidator), SelfMadeCheckBillPagePowerItem.SeePage)]
    public class SelfMadeCheckBill : BillBaseController<SelfMadeCheckBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Fixed bill type used to build every mapper in this class and passed to
        /// GetLastOrNextBillInfo, so all loads, saves and audits act on self-made stock check
        /// bills.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE; }
        }

        /// <summary>
        /// 服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// The service is resolved once per controller instance, and every pass-through method
        /// below shares it.
        /// </summary>
        public SelfMadeCheckBill()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
        }


        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            var manager = Resolve<ISelfMadeBillManager>();
            // The mapper is built before the branch so that both the load path and the new-bill
            // path receive the same bill id and type.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto()
                {
                    BillNumberID = pageParams.BillNumberId,
                    BillType = BillTypes
                }, BillTypes);
            // Example: BillNumberId 15 with ModifyAuditBill 0 loads bill 15, and BillNumberId 0
            // with ModifyAuditBill 0 builds a new bill. When ModifyAuditBill is 1, neither branch
            // runs and this method sets no Bill entry.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                Context["Bill"] = manager.LoadBill<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                var newBill = manager.NewBill<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                Context["Bill"] = newBill;
            }
			#region 设置自制品盘点没有光盘盈亏中新盘数量字段
			// The main-unit quantity columns (count, book and stock) are always visible. The other
			// two quantity columns in each group follow the DoubleUnit user setting.
			var countmqtyVisible = true;
            var DoubleUnit = UserConfigSetting.DoubleUnit;
            var countnqtyVisible = UserConfigSetting.DoubleUnit;
            var countqtyVisible = UserConfigSetting.DoubleUnit;

            var mqtyVisible = true;
            var nqtyVisible = UserConfigSetting.DoubleUnit;
            var qtyVisible = UserConfigSetting.DoubleUnit;

            var stockmqtyVisible = true;
            var stocknqtyVisible = UserConfigSetting.DoubleUnit;
            var stockqtyVisible = UserConfigSetting.DoubleUnit;
			#endregion
			// These keys are read by the page template, and IfDoubleUnit and DoubleUnit carry the
			// same value.
			Context["countmqtyVisible"] = countmqtyVisible;
            Context["IfDoubleUnit"] = DoubleUnit;
            Context["DoubleUnit"] = DoubleUnit;
            Context["countnqtyVisible"] = countnqtyVisible;
            Context["countqtyVisible"] = countqtyVisible;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Goods number, produce date and valid date are each turned on only when both the user
            // setting and AllowDateGoodsnumberCosting return true.
            Context["IfUseGoodsNumber"] =
                UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] =
                UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["mqtyVisible"] = mqtyVisible;
            Context["nqtyVisible"] = nqtyVisible;
            Context["qtyVisible"] = qtyVisible;
            // This empty value is replaced at the end of the method with the result of
            // SerialPrintDto.GetSerialPrint.
            Context["SerialDropDown"] = "";
            Context["costing"] = UserConfigSetting.Costing;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            // Serial checking is on only when both serialRelation and mngSerial are set.
            Context["IfSerialCheck"] = UserConfigSetting.serialRelation && UserConfigSetting.mngSerial;
            Context["IsDone"] = pageParams.IsDone;
            Context["type"] = pageParams.type;
            Context["ShowBillIsCustom"] = true;
            Context["stockmqtyVisible"] = stockmqtyVisible;
            Context["stocknqtyVisible"] = stocknqtyVisible;
            Context["stockqtyVisible"] = stockqtyVisible;
            Context["isVisible"] = UserConfigSetting.serialRelation;
            // isImport takes its value from the export permission flag.
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_PRINT;  //打印.打印预览
            Context["isImport"] = LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_EXPORT;
            // 打印条码，20180510
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
        }

        /// <summary>
        /// Logged as an Add operation. TenantId and CurrentEID are taken from the session and
        /// overwrite any values sent by the client before the manager saves.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeStockCheckBillIndex_SaveDto dto)
        {
            var manager = Resolve<ISelfMadeBillManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockCheckBillIndex_SaveDto>(dto, BillTypes);
            return manager.Save(mapper);
        }
        /// <summary>
        /// 取得单据
        /// </summary>
        /// <param name="billnumberID">0:新单据</param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeStockCheckBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Always goes through LoadBill, even when billnumberID is 0, and leaves it to the
            // manager to handle that case.
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto()
                {
                    BillNumberID = billnumberID,
                    BillType = BillTypes
                }, BillTypes);
            return manager.LoadBill<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeStockCheckBillIndex_SaveDto dto)
        {
            // Stamps tenant and operator from the session just as Save does, but hands the dto to
            // the auditing manager instead of the save manager.
            var manager = Resolve<ISelfMadeBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var mapper = new DefaultBillObjectMapper<SelfMadeStockCheckBillIndex_SaveDto>(dto, BillTypes);
            return manager.Auditing(mapper);
        }

        /// <summary>
        /// 撤消审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeStockCheckBillIndex_SaveDto enity)
        {
            // Only the bill id and bill type are read from the dto. The operator comes from the
            // session, and the revoke is done by IBillAuditingProvider rather than the self-made
            // bill managers.
            var param = new RevokeAuditParams();
            param.BillnumberID = enity.BillNumberID;
            param.BillType = enity.BillType;
            param.EID = SessionManager.EID;
            var billAuditManage = Resolve<IBillAuditingProvider>();
            return billAuditManage.RevokeAuditBill(param);
        }

        /// <summary>
        /// 取得计算参数
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 保存后刷新
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeStockCheckBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The refreshparams argument is not read. The mapper uses the page parameter
            // BillNumberId, and NewBill is called, so the page receives a new-bill DTO after
            // saving.
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto()
                {
                    BillNumberID = pageParams.BillNumberId,
                    BillType = BillTypes
                }, BillTypes);
            return manager.NewBill<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }


        /**商品开窗改造点 方法开始**/


        /// <summary>
        /// 商品开窗带回的数据查询
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取该公司是否存在促销折扣率方案
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return this.PublicAppService.GetExistPromotionData();
        }

        #region 商品开窗
        /// <summary>
        /// 手工输入商品时查询商品信息及相应的可用仓库等信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取往来对象中经办人相关信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来对象信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取商品唯一货位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 获取所有商品的库存数量和在途量及虚拟库存数
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The second argument is fixed to false for this page.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 根据传入的参数查询商品信息中的用量表信息,商品仓库额能在途量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return this.PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 获取业务员
        /// 对应客商的业务员带出业务员信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 取得商品下的商品次----采购入库单使用
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return this.PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 根据会计科目,获取启用的辅助核算、多账龄类型
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullname"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return this.PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 根据编号得到相应的数据 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 根据单据类型查询价格信息
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return this.PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 业务员是否被删除
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool ValidEtypeIsDelete(System.Int32 eid)
        {
            return this.PublicAppService.ValidEtypeIsDelete(eid);
        }

        /// <summary>
        /// 获取单据多账龄
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return this.PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 根据多个仓库，多个商品，多个商品次以及多个货位获取对应的条码套号
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return this.PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 获取全的条码套号
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAllSerialInfos(int kid, int pid)
        {
            return this.PublicAppService.GetAllSerialInfos(kid, pid);
        }

        /// <summary>
        /// 通过商品编号取得商品数量单位名称
        /// </summary>
        /// <param name="pid"></param>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The bill type is fixed, so unit info is always requested for self-made stock check
            // bills.
            return this.PublicAppService.GetPtypeUnitInfo(pid, BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE);
        }

        /// <summary>
        /// 根据计量单位ID获取库存数量单位信息
        /// </summary>
        /// <param name="pid"> 商品ID</param>
        /// <param name="muid"> 计量单位ID</param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return this.PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 获取当前服务器时间
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetStockQtyEndDate()
        {
            // The time is taken as local server time.
            return DateTime.Now.FormatCN();
        }

        /// <summary>
        /// 模糊查询返回的客户
        /// </summary>
        /// <param name="inputCode">输入码</param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return this.PublicAppService.GetPTypeCode(inputCode);
        }
        #endregion


        /**商品开窗改造点 方法结束**/

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty, so a null rights table returns a collection with no column overrides.
            var configColumns = new FxGridColumnsConfigCollection();

            // Each row is read positionally: column 0 is the control name and column 1 is its
            // status text.
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these nine quantity columns can be changed by the rights table, and rows for
            // any other control are skipped.
            var controls = "stockmqty,stockqty,stockfloatqty,mqty,qty,floatqty,countmqty,countqty,countnqty".Split(',').ToList();

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var controlName = dt.Rows[i][0].ToString();
                    var status = dt.Rows[i][1].ToString();

                    // A row with an empty status leaves that column at its default state.
                    if (string.IsNullOrEmpty(status))
                    {
                        continue;
                    }

                    // Convert.ToInt32 throws a FormatException if the status text is not numeric.
                    var value = Convert.ToInt32(status);  //1:可见 不可编辑; 2:不可见 不可编辑.

                    if (controls.Contains(controlName))
                    {
                        // Example: row ("qty", "1") adds qty as Visible/Visible, and row ("qty",
                        // "2") adds it as Hidden/Visible. Any other number adds nothing.
                        if (value == 1)
                        {
                            configColumns.Add(controlName, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            continue;
                        }
                        if (value == 2)
                        {
                            configColumns.Add(controlName, DatafieldStatus.Hidden, DatafieldStatus.Visible); 
                        }
                    }

                }
            }

            return configColumns;
        }


        /// <summary>
        /// 判断是否需要提示正在打印中的单据（提示单据不允许修改或删除）
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="auditflag"></param>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Converts the page's draft flag into an audit flag: draft 1 becomes auditflag 0, and
            // any other value (for example 0) becomes 1.
            int auditflag = 0;
            if (draft == 1)
            {
                auditflag = 0;
            }
            else
            {
                auditflag = 1;
            }
            return this.PublicAppService.IsPrintTipRequired(billtype, auditflag);
        }


        /// <summary>
        /// 获取所有商品来自该车间的数量  -----自制品直接使用入库单的改造池
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            return this.PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 新增单据
        /// </summary>

        [WebMethod]
        public SelfMadeStockCheckBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // The param argument is not read. Bill id 0 is always sent, so the manager builds a
            // blank bill.
            var manager = Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto()
                {
                    BillNumberID = 0,
                    BillType = BillTypes
                }, BillTypes);
            return manager.NewBill<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 获取上一单或者下一单的单据信息
        /// </summary>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to their defaults: billNumberID -1, falg 1 and IsIni false.
            // The key "falg" is looked up exactly as written.
            var billNumberid = param.GetValue<long>("billNumberID", -1);
            var flag = param.GetValue<int>("falg", 1);

            var IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberid, flag, IsIni);
        }

        /// <summary>
        /// 获取指定商品在指定车间的车间成本价
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <param name="WID">车间ID</param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            // Qty is passed through together with the product and workshop ids.
            return PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);
        }
        /// <summary>
        /// 条码辅助数据查询带出
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return this.PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 删除草稿单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billcode"></param>
        [WebMethod]
        public ResultInfo DeleteBill(long billnumberid, int billtype, string billcode)
        {
            // The checks run in order: existence, then the delete right, then the transactional
            // delete.
            var result = new ResultInfo();
            BillDeleteService billdeleteservice = new BillDeleteService();
            #region 判断该单据是否已被删除                
            // A bill that is already gone is reported with Code SUCCESS, so the client treats a
            // repeated delete as done.
            if (!billdeleteservice.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }
            #endregion
            #region 没有删除“盘点单权限！”
            // The permission is checked only after the existence test, so a missing bill is
            // reported as deleted even without the delete right.
            if (!LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“盘点单删除”的权限！";
                return result;
            }
            #endregion
            var dbConnectionFactory = IocInstance.Resolve<IDbContextFactory>("");
            // The using block disposes the context on every path, including the returns inside
            // try.
            using (var DbContextconn = dbConnectionFactory.Create())
            {
                try
                {
                    // The history insert and the stored procedure share this transaction, so a
                    // failed delete also discards the history row.
                    DbContextconn.BeginTransaction();
                    billdeleteservice.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, DbContextconn);
                    //草稿单删除存储过程
                    //删除数据包括：主表、明细表、多单位、多账龄、条码套号、多账户、货位、计算参数表 
                    var proParam = new SqlDbParameters();
                    proParam.Add("@billNumberid", billnumberid);
                    proParam.Add("@OperatoreId", SessionManager.EID);
                    proParam.Add("@Ip", BillOperationLogHandler.GetIP());
                    // The procedure reports its outcome through this output parameter, which is
                    // read after Execute.
                    proParam.Add("@returnValue", "", DbType.Int32, ParameterDirection.Output);
                    // Runs with a 3600-second command timeout inside the open transaction.
                    DbContextconn.Execute("Gp_DelSelfMadeStockCheckDraft", proParam, DbContextconn.Transaction, 3600, CommandType.StoredProcedure);
                    // Only a returnValue of 0 commits. Any other value rolls back both the history
                    // row and the delete.
                    if (proParam.Get<int>("returnValue") == 0)
                    {
                        result.Msg = "单据【" + billcode + "】删除成功！";
                        result.Code = "SUCCESS";
                        DbContextconn.Commit();
                    }
                    else
                    {
                        DbContextconn.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据【" + billcode + "】删除失败！";
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception rolls back, is logged with its details, and returns a generic
                    // failure message through the return after the catch.
                    DbContextconn.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    Log.Error("单据删除失败", ex);
                }
                return result;
            }
        }
    }
}
