/*
 * Serves the packet bill page, one stock bill type, where items are bundled or unbundled by a
 * packet model. The constructor resolves the bill service, a shared public service and a
 * produce-model service, and binds each to its bill type. Initialize then fills the page Context
 * with the bill, feature switches and column captions. Most web methods pass straight through to
 * the public service. Save, Pass, saving a model template and the full-modify check add their own
 * steps: error flattening, recording bill memory, the operation log, and database checks run in a
 * fixed order.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using System.Web;
using System.Collections.Generic;
using System.Web.SessionState;
using System.IO;

using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.PushMessageSDK;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// Callers must be logged in, and the page needs the see-page power from the packet bill limit
    /// validator; single methods can ask for more powers through their own attributes.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(PacketBillLimitValidator), PacketBillPagePowerItem.SeePage)]
    public class PacketBill : BillBaseController<PacketBillPageParams>, IBillPages, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns
    {
        public IOperateProduceModelAppService OperateProduceModelAppService { get; }

        public IPacketBillAppService PacketBillAppService { get; }

        public BillType BillTypes => BillType.PACKET_VCHTYPE;

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Each service is resolved and then bound before any method uses it. The produce-model
        /// service is bound to the produce model bill type, not to this page's type, because only
        /// the template-saving path uses it.
        /// </summary>
        public PacketBill()
        {
          PacketBillAppService = Resolve<IPacketBillAppService>();
            PacketBillAppService.Bind(this.BillTypes);

            PublicAppService = Resolve<IPublicAppService>();
            OperateProduceModelAppService = Resolve<IOperateProduceModelAppService>();
            OperateProduceModelAppService.Bind(BillType.PRODUCE_MOUDLE_VCHTYPE);
        }

        /// <summary>
        /// Runs the base initialization first, then picks one of three ways to get the bill. With
        /// no page parameters a blank bill is made. With a positive BillNumberId the stored bill is
        /// loaded. Anything else, such as coming from the menu, also gets a blank bill.
        /// ShowCostPriceOut is set only in the second and third branches.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (pageParams == null)
            {
                //新开
                Context["Bill"] = PublicAppService.NewBill(this.BillTypes);
            }
            else if (pageParams.BillNumberId > 0)
            {
                long billNumberId = pageParams.BillNumberId;

                Context["Bill"] = LoadBill(billNumberId);
                // For a loaded bill the outgoing cost price is masked as "****" unless the user
                // holds the check-cost-price limit.
                Context["ShowCostPriceOut"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            }
            else//菜单进来
            {
                Context["Bill"] = PublicAppService.NewBill(this.BillTypes);

                Context["ShowCostPriceOut"] = "";
            }

            Context["CloseVisible"] = true;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["GridReadOnly"] = false;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // Goods number, produce date and valid date tracking each need both the user setting
            // and the public service's date/goods-number costing permission.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            // Multi-stock use is read from a setting keyed by the bill type's numeric value as a
            // string, and is on only when that value equals 1.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)this.BillTypes).ToString()) == 1;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPass"] = true;
            // Unit account quantity is shown only when double units are on and account quantity is
            // already visible, so this line must stay after the IsAccountQtyVisible entry.
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit && Convert.ToBoolean(Context["IsAccountQtyVisible"]);
            Context["QueryAtypeVisible"] = true;
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;

            // IsShow equal to 1 selects the double-grid style and hides the isshow block; any
            // other value, or no parameters at all, keeps the flex-block style with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyDoubleGrid";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;//是否显示附件
            Context["ShowPrintOrder"] = true;
            Context["ShowCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // The incoming cost price is masked only for an existing bill opened without the
            // cost-price limit, so a new bill always shows it.
            Context["ShowCostPriceIn"] = (pageParams != null && pageParams.BillNumberId > 0 && !LimitSetting.LIMIT_CHECKCOSTPRICE) ? "****" : "";

            //默认价格类型
            Context["DefaultPrices"] = this.Resolve<PriceNameSetUtils>().GetStockPriceTypeList(1, new PriceNameEnum[] { PriceNameEnum.GoodsCostPrice });

            IGridConfigStoreProvider ddj = new GridCustomConfigStoreProvider();
            // Loads the saved custom grid layout under a fixed key; its column captions are
            // checked at the end of this method.
            var data = ddj.LoadData("PACKET_VCHTYPE_0_gridin_226");

            //自定义名称            
            Context["billdiy_ud16"] = "数字自定义1";
            // Header custom fields ud16 to ud25 get placeholder captions and are hidden by
            // default. The configured custom columns read below can then replace any of them.
            Context["billdiy_ud17"] = "数字自定义2";
            Context["billdiy_ud18"] = "数字自定义3";
            Context["billdiy_ud19"] = "数字自定义4";
            Context["billdiy_ud20"] = "数字自定义5";
            Context["billdiy_ud21"] = "数字自定义6";
            Context["billdiy_ud22"] = "数字自定义7";
            Context["billdiy_ud23"] = "数字自定义8";
            Context["billdiy_ud24"] = "数字自定义9";
            Context["billdiy_ud25"] = "数字自定义10";
            //是否显示
            Context["v_billdiy_ud16"] = false;
            Context["v_billdiy_ud17"] = false;
            Context["v_billdiy_ud18"] = false;
            Context["v_billdiy_ud19"] = false;
            Context["v_billdiy_ud20"] = false;
            Context["v_billdiy_ud21"] = false;
            Context["v_billdiy_ud22"] = false;
            Context["v_billdiy_ud23"] = false;
            Context["v_billdiy_ud24"] = false;
            Context["v_billdiy_ud25"] = false;

            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;
            //单据表头自定义名称            
            foreach (var item in PublicAppService.GetBillDiyColumns("226", 3))
            {
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }
            // The product standard and type columns become visible only when the saved layout has
            // more than one entry and its ColumnsCaption map holds their keys; otherwise they keep
            // the false default set above.
            if (data != null && data.Count > 1)
            {
                if (data.Keys.Contains("ColumnsCaption"))
                {
                    var keys = (data["ColumnsCaption"] as HashObject);
                    if (keys.Keys.Contains("Ptype_pid_Standard"))
                    {
                        Context["v_Ptype_pid_Standard"] = true;//规格型号
                    }
                    if (keys.Keys.Contains("Ptype_pid_Type"))
                    {
                        Context["v_Ptype_pid_Type"] = true;//类别
                    }
                }
            }
        }

        /// <summary>
        /// Builds the next blank bill after a save. The public service makes a plain header,
        /// AutoMapper copies it into the packet header type, and then the employee, department,
        /// in/out stock and packet difference are copied from the saved bill's values. The user
        /// keeps these choices on the next bill. A new mapper configuration is built on each call.
        /// </summary>
        private PacketBillHeaderDto NewBill(BillHeaderDto refreshparams)
        {
            BillHeaderDto data = PublicAppService.NewBill(this.BillTypes, refreshparams);
           
            PacketBillHeaderDto result = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<BillHeaderDto, PacketBillHeaderDto>();
            }).CreateMapper().Map<PacketBillHeaderDto>(data);
           
            result.EID = refreshparams.EID;
            result.DID = refreshparams.DID;
            result.KInID = refreshparams.KInID;
            result.KOutID = refreshparams.KOutID;
            result.EFullName = refreshparams.EFullName;
            result.DFullName = refreshparams.DFullName;
            result.KInFullName = refreshparams.KInFullName;
            result.KOutFullName = refreshparams.KOutFullName;
            result.PacketDiff = refreshparams.PacketDiff;
            return result;
        }

        #region 保存草稿
        [WebMethod]
        [MethodAuthority(PacketBillPagePowerItem.SaveDraft)]
        [BillOperationLog.BillOperationLog(BillOperationLog.BillOperationType.保存草稿)]
        public BillResultOutput Save(PacketBillInput PacketBill)
        {
            try
            {
                var result = PacketBillAppService.Save(PacketBill);

                PublicAppService.SetBillPhysicalMemory(PacketBill);

                return result;
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #endregion

        #region 保存复核

        [WebMethod]
        [MethodAuthority(PacketBillPagePowerItem.Pass)]
        [BillOperationLog.BillOperationLog(BillOperationLog.BillOperationType.Pass)]
        public BillResultOutput Pass(PacketBillInput inputBill)
        {
            try
            {
                var result = PacketBillAppService.Pass(inputBill);

                PublicAppService.SetBillPhysicalMemory(inputBill);

                return result;

            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion
        #region 回填数据

        #region 回填主单信息
        [WebMethod]
        public PacketBillOutput LoadBill(long billnumberId)
        {
            return PacketBillAppService.LoadBill(billnumberId);
        }
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {

            return NewBill(refreshparams);
        }
        #endregion

        #region 获取单拿预入口编码
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        #endregion

        #region 获取商品详情

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        #endregion


        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        #region 获取商品详细信息-入口
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        #endregion
        #region 根据商品编号查询库存


        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        #endregion
        #region 批量计算库存科目实际库存数量

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(
            List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(
           List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(
          List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        #endregion
        #region 获取生产批号数据

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        #endregion

        #region 获取表头自定义数据

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        #endregion

        #region 获取费用类别，运输方式，供应商，供应商-入口
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        #endregion

        #region 根据商品id带出价格(销售和分析直接返回，采购，其他，返回价格是未税)-价格体系
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        #endregion

        #region 获取商品单位信息
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unit information is always looked up under the sale bill type, whatever this page's
            // own type is.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.SALE_VCHTYPE);
        }

        #endregion

        #region 序列号获取
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        #endregion

        #region 选中商品后，提取成本价
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            return PublicAppService.GetCostPrice(PID, KID,Qty);
        }
        #endregion

        #region 检查单据在打印的时候，是否需要显示提示框
        /// <summary>
        /// Maps the draft flag to the service's hide-space flag the other way round: draft 1 sends
        /// 0, and any other value, including 0, sends 1.
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int columnhidespacedraft = 0;
            if (draft == 1)
            {
                columnhidespacedraft = 0;
            }
            else
            {
                columnhidespacedraft = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, columnhidespacedraft);
        }
        #endregion

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 撤销审核

        [WebMethod]
        [BillOperationLog.BillOperationLog(BillOperationLog.BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(PacketBillInput packetBill)
        {
            var input = new RevokeAuditParams()
            {
                BillnumberID = packetBill.BillNumberID,
                BillType = packetBill.BillType,
                EID = SessionManager.EID
            };

            var result = Resolve<IBillAuditingProvider>().RevokeAuditBill(input);

            return result;
        }

        [WebMethod]
        public bool IsContainAudit(PacketBillInput packetBill)
        {
            var input = new RevokeAuditParams()
            {
                BillnumberID = packetBill.BillNumberID,
                BillType = packetBill.BillType
            };

            var result = Resolve<IBillAuditingProvider>().IsContainAudit(input);

            return result;
        }
        #endregion

        #region 提交审核
        [WebMethod]
        public BillResultOutput Auditing(PacketBillInput packetBill)
        {
            return PacketBillAppService.Auditing(packetBill);
        }
        #endregion

        [WebMethod]
        public PacketBillOutput BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs)
        {
            var result = PacketBillAppService.BindPacketModel(inputPlanQty, assemblyType, packetModelIDs);

            //重算金额
            foreach (var item in result.DetailsOut)
            {
                decimal costprice = GetCostPrice(item.PID, item.KID, item.Qty);
                item.CostPrice = costprice.ToPrice();

                item.CostTotal = ((item.CostPrice * item.Qty) ?? 0).ToTotal();
            }

            return result;
        }

        #region 动态获取默认入出库库位
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            return PublicAppService.GetDefaultCargo(kid);
        }

        #endregion


        #region 虚拟字段

        /// <summary>
        /// Builds grid column rules from the visibility rights stored for this grid config and the
        /// current employee. Column 0 of each row is the field name and column 1 is its visibility
        /// code. Rows with an empty code are skipped. Code 0 hides the field, 1 makes it visible
        /// and editable, and 2 makes it visible and read-only. Any other code adds no rule.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection columns = new FxGridColumnsConfigCollection();

            var columnsright = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            var isvirtualstockqtyshow = UserConfigSetting.PtypeVirtualStock;

            if (columnsright.Rows.Count > 0)
            {
                for (int i = 0; i < columnsright.Rows.Count; i++)
                {
                    string columnname = columnsright.Rows[i][0].ToString();
                    string visible = columnsright.Rows[i][1].ToString();

                    if (!string.IsNullOrEmpty(visible))
                    {
                        // Virtual stock quantity is forced hidden when the user setting is off,
                        // whatever its stored code says; with the setting on it falls through to
                        // the normal code handling.
                        if (columnname == "virtualstockqty")
                        {
                            if (!isvirtualstockqtyshow)
                            {
                                columns.AddVisible(columnname, false);
                                continue;
                            }
                        }

                        int visibleindex = Convert.ToInt32(visible);

                        if (visibleindex == 0)//字段隐藏
                        {
                            columns.AddVisible(columnname, false);
                            continue;
                        }

                        if (visibleindex == 1)//全可用
                        {
                            columns.Add(columnname, DatafieldStatus.Visible, DatafieldStatus.Editable);
                            continue;
                        }

                        if (visibleindex == 2)//显示，不可修改
                        {
                            columns.Add(columnname, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                            continue;
                        }
                    }
                }
            }
            else
            {
                // With no stored rights at all, the virtual stock rule is still applied, so that
                // column stays hidden while the setting is off.
                if (!isvirtualstockqtyshow)
                {
                    columns.AddVisible("virtualstockqty", false);
                }
            }

            return columns;
        }
        #endregion

        #region 另存为模板


        [WebMethod()]
        public BillResultOutput SavePacketModel(OperateProduceModelInput inputdata)
        {
            int planQty = 1;
            try
            {
                
                inputdata.PlanQty = planQty;
                inputdata.DraftType = 0;
                //备注
                inputdata.Comment = "由组装拆卸单另存为模板生成";

                var result = OperateProduceModelAppService.Save(inputdata);

                RecordBillLog(inputdata, result);
                return result;
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

        /// <summary>
        /// 获取保质期
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        /// <summary>
        /// Writes one operation-log entry for a saved model template. It writes only when the save
        /// result is present and of type WithOk, and only when the BillOperationLogExecute logger
        /// action is registered and allows writing. Any exception is logged as an error and
        /// swallowed, so logging can never fail the save that was already done.
        /// </summary>
        private void RecordBillLog(OperateProduceModelInput input, BillResultOutput result)
        {
            ILogger log = TelriDor.Web.FrameWorks.IocInstance.Resolve<ILogger>();
            try
            {
                if (result.Result != null && result.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                {
                    using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var provider = TelriDor.Web.FrameWorks.IocInstance.Resolve<Logger.ILoggerAction>("BillOperationLogExecute");
                        if (provider != null && provider.IsWrite("BillOperationLogExecute"))
                        {
                            // The logged number prefers the id returned by the save and falls back
                            // to the input's PacketModelID, or 0 when that is null. For example,
                            // PacketModelID 12 with a returned id of 0 logs 12, while a returned
                            // id of 40 logs 40.
                            long record = input.PacketModelID ?? 0;

                            long tempBillNumberId = result.Result.BillNumberid;

                            if (tempBillNumberId > 0)
                            {
                                record = tempBillNumberId;
                            }

                            var dictionary = new HashObject
                            {
                                { "billnumberid", record },
                                { "billtype", BillType.PRODUCE_MOUDLE_VCHTYPE },
                                { "billcode", input.ModelName },
                                { "billdate", DateTime.Now },
                                { "operationtype", Logger.BillOperationLog.BillOperationType.Modify },
                                { "operateeid", SessionManager.EID },
                                { "draft", true },
                                { "ip", BillOperationLogHandler.GetIP() },
                            };

                            Logger.LogWrite.BillOperation(dictionary);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error($"{ "[TelriDor]BillOperationLogHandler.RecordBillLog" }", ex);
            }
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the service's _IsIni flag from the request, defaulting to false, before asking
            // for a new bill. The flag stays set on the public service after this call returns.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing request values default to bill number -1, falg 1 and IsIni false before the
            // previous-or-next lookup runs for this bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, isIni);
        }

        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }
        [WebMethod]
        public IHashObject GetTranspositionCost()
        {
            return PublicAppService.GetTranspositionCost();
        }
        /// <summary>
        /// 依据科目名称判断科目是否启用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            string msg = string.Empty;

            try
            {
                //单据是否存在
                string sqlstr = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
                 ";

                // First check: the bill must exist in the stock index under this page's bill type.
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parm = new SqlDbParameters();
                    parm.Add("@intBillNumberID", billnumberId);
                    parm.Add("@intBillType", (int)BillTypes);

                    var dic = db.SelectFirstRow(sqlstr, parm);

                    if (dic == null || dic.Count <= 0)
                    {
                        msg = "单据不存在，不能全面修改！";
                    }
                }

                //年结存保留年 1修改过年结存 0没有
                sqlstr = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";

                // Second check: a non-red-word bill carried over by the year-end balance is
                // refused. It runs even after the first check failed, but a missing bill cannot
                // match this query, so the earlier message stays.
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parm = new SqlDbParameters();
                    parm.Add("@intBillNumberID", billnumberId);
                    parm.Add("@intBillType", (int)BillTypes);

                    var dic = db.SelectFirstRow(sqlstr, parm);

                    if (dic != null && dic.Count > 0)
                    {
                        msg = "年结存保留下来的单据，不能全面修改！";
                    }
                }

                // The checks below run only while no message has been set. They compare the bill
                // date with period and freeze dates, and each later step also waits for an empty
                // message.
                if (msg == string.Empty)
                {
                    //日期不在本期
                    sqlstr = @"SELECT billdate FROM Bill_StockIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";

                    DateTime tempDateTime;

                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parm = new SqlDbParameters();
                        parm.Add("@billnumberid", billnumberId);
                        parm.Add("@billtype", (int)BillTypes);

                        var dic = db.SelectFirstRow(sqlstr, parm);

                        tempDateTime = Convert.ToDateTime(dic["billdate"]);
                    }

                    DateTime startTime;

                    // Reads the start date of the period marked as current for the user's SID; a
                    // bill dated before it is refused.
                    sqlstr = "SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";

                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var parm = new SqlDbParameters();
                        parm.Add("@SID", UserInfoSetting.SID);

                        var dic = db.SelectFirstRow(sqlstr, parm);

                        startTime = Convert.ToDateTime(dic["startdate"]);
                    }

                    if (tempDateTime < startTime)
                    {
                        msg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    if (msg == string.Empty)
                    {
                        // The HAVING clause returns no row when no freeze date exists. The null
                        // result then becomes an empty HashObject and the freeze check is skipped.
                        // When a freeze date exists, a bill dated earlier is refused.
                        sqlstr = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";

                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var dic = db.SelectFirstRow(sqlstr) ?? new HashObject();

                            if (dic.Count != 0)
                            {
                                DateTime forzenTime = Convert.ToDateTime(dic["frozendate"]);

                                if (tempDateTime < forzenTime)
                                {
                                    msg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }

                    if (msg == string.Empty)
                    {
                        //修改成本核算方式的提示 0移动加权  2.全月平均
                        sqlstr = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_PacketBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";

                        using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var parm = new SqlDbParameters();
                            parm.Add("@billnumberid", billnumberId);
                            parm.Add("@billtype", (int)BillTypes);

                            var dic = db.SelectFirstRow(sqlstr, parm) ?? new HashObject();

                            if (dic.Count != 0)
                            {
                                string fullname = string.Empty;
                                fullname = Convert.ToString(dic["fullname"]);
                                if (fullname != "")
                                {
                                    msg = "单据中存在不是移动加权/全月平均的商品【" + fullname + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception exx)
            {
                msg = exx.Message;
            }

            return msg;
        }
    }
}
