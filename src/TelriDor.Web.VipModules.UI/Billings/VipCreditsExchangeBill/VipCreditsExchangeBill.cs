/*
 * Backs the web page for bills of type QP_CENTCHANGE_VCHTYPE. The constructor resolves the bill
 * app service and two public app service references, then binds the bill service to that type
 * before any bill call is made. Initialize puts either a loaded bill or a new blank one into the
 * page Context, plus the visibility and permission flags the client reads. The WebMethods mostly
 * relay client calls to those services. Save and Pass turn validation failures into an error
 * result instead of an exception. Access to the page, Save and Pass is decided by
 * VipCreditsExchangeBillLimitValidator through the authority attributes.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsExchangeBill.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsExchangeBill
{
    /// <summary>
    /// Login is required, and opening the page is checked as the SeePage action of
    /// VipCreditsExchangeBillLimitValidator.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(VipCreditsExchangeBillLimitValidator), VipCreditsExchangeBillPagePowerItem.SeePage)]
    public class VipCreditsExchangeBill : BillBaseController<VipCreditsExchangeBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Binding the app service, creating new bills and previous/next navigation all use this
        /// value. Initialize and GetPtypeUnitInfo name the same type directly, so both places must
        /// change together.
        /// </summary>
        public BillType BillTypes
        {//！！重要！！必须重写单据类型
            get { return BillType.QP_CENTCHANGE_VCHTYPE; }
        }

        public IVipCreditsExchangeBillAppService VipCreditsExchangeBillAppService
        {
            get;
        }

        public IPublicAppService PublicAppService
        {
            get;
        }

        /// <summary>
        /// Resolved separately but of the same interface as PublicAppService. Goods, stock,
        /// customer, code and VIP lookups go through this reference.
        /// </summary>
        public IPublicAppService GoodsPublicAppService
        {
            get;
        }


        public VipCreditsExchangeBill()
        {
            // Bind must run right after Resolve so that every later bill call acts on this page's
            // bill type. The explicit cast requires the resolved service to also implement
            // IBillBaseAppService.
            VipCreditsExchangeBillAppService = Resolve<IVipCreditsExchangeBillAppService>();
            ((IBillBaseAppService)VipCreditsExchangeBillAppService).Bind(this.BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            GoodsPublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {

            base.Initialize();

            // A positive BillNumberId opens the stored bill, while zero or a negative id starts a
            // blank bill. Either way, Context[KeyConst.Bill] is always set before the flags below.
            if (this.pageParams.BillNumberId > 0)
            {
                Context[KeyConst.Bill] = LoadBill(this.pageParams.BillNumberId);
            }
            else
            {
                Context[KeyConst.Bill] = PublicAppService.NewBill(BillTypes);
            }



            #region 设置可见性
            // IsShow 1 gives the MyFlexBlock style with isshow false. Any other value, including
            // 0, gives MyFlexBlock2 with isshow true.
            if (this.pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context[KeyConst.GridReadOnly] = false;//设置Grid是只读模式
            Context[KeyConst.IsMngSerial] = UserConfigSetting.mngSerial;
            Context[KeyConst.IsPass] = false;//是否是审核页面
            Context[KeyConst.IfMultiCode] = UserConfigSetting.IfMultiCode;
            // Multi-select is on only when UserConfigSetting.sameptypebtypesupportmulbarcode is
            // false, so the two are always opposite.
            Context[KeyConst.MultiSelect] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            // Changing the employee is offered only when the BillEditEmployee option is on and the
            // user is not an admin.
            Context[KeyConst.IfChangeEmployee] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;//业务员跟随操作人
            Context[KeyConst.IfUseSerial] = true;
            Context[KeyConst.ShowGridComment] = true;


            Context[KeyConst.IsUserTransport] = UserConfigSetting.UseTransport;//启用物流运费功能

            // Multi-warehouse is used only when the setting stored under this bill type's integer
            // value, as a string, reads exactly 1. Any other value turns it off.
            Context[KeyConst.IfUseMulKtype] = MulStockSetting.Setting.GetValue<int>(((int)BillType.QP_CENTCHANGE_VCHTYPE).ToString()) == 1;
            // Goods number, produce date and valid date each need the user option and
            // AllowDateGoodsnumberCosting to be true. Because && short-circuits, the service is
            // asked once per flag and only when that option is on.
            Context[KeyConst.IfUseGoodsNumber] = UserConfigSetting.IfUseGoodsNumber && GoodsPublicAppService.AllowDateGoodsnumberCosting();
            //电子保质期管理启用后，商品生产日期可见；差异（业务选项、GoodsNumberBillAgent、UI相应代码）、批号明细表功能
            Context[KeyConst.IfUseProduceDate] = UserConfigSetting.IfUseProduceDate && GoodsPublicAppService.AllowDateGoodsnumberCosting();
            Context[KeyConst.IfUseValidDate] = UserConfigSetting.IfUseValidDate && GoodsPublicAppService.AllowDateGoodsnumberCosting();
            Context[KeyConst.IfUseCargoSpace] = UserConfigSetting.mngcargospace;
            Context[KeyConst.IfUserFreeCustom] = UserConfigSetting.IsFreeItem;
            Context[KeyConst.IsAccountQtyVisible] = UserConfigSetting.PtypeAccountqty;


            //显示款式颜色
            Context[KeyConst.showStype] = UserConfigSetting.IfSType;
            Context[KeyConst.QtyVisible] = true;
            Context[KeyConst.ShowWarehouseoutday] = UserConfigSetting.UsePickGoods;
            Context[KeyConst.SerialDropDown] = SerialPrintDto.GetSerialPrint();
            Context[KeyConst.CloseVisible] = false;
            Context[KeyConst.integalReadOnly] = false;

            Context[KeyConst.QueryAtypeVisible] = true;
            Context[KeyConst.RemarkReadOnly] = false;
            Context[KeyConst.SerialPrintVisible] = true;
            Context["ShowAuditBillProcess"] = false;
            Context[KeyConst.ShowPrintOrder] = true;

            #endregion

            #region 设置可用性
            // These are the same credits-exchange rights the limit validator checks on the server.
            // They are copied here so the client can enable or disable load, save, pass, export
            // and print.
            Context[KeyConst.LimitSetting_LOAD] = LimitSetting.LIMIT_CENTCHANGE_LOAD;
            Context[KeyConst.LimitSetting_BILL] = LimitSetting.LIMIT_CENTCHANGE_BILL;
            Context[KeyConst.LimitSetting_PASS] = LimitSetting.LIMIT_CENTCHANGE_PASS;
            Context[KeyConst.isExport] = LimitSetting.LIMIT_CENTCHANGE_EXPORT;
            Context[KeyConst.isPrint] = LimitSetting.LIMIT_CENTCHANGE_PRINT;
            Context[KeyConst.IfDoubleUnit] = UserConfigSetting.DoubleUnit;
            Context[KeyConst.LIMIT_BILL_UPLOADFILES] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            #endregion
        }

        /// <summary>
        /// Hands the input unchanged to the app service through IBillAuditingAppService. The cast
        /// requires the service to implement that interface for this input type.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(VipCreditsExchangeBillInput vipCreditsExchangeBill)
        {
            return ((IBillAuditingAppService<VipCreditsExchangeBillInput>)VipCreditsExchangeBillAppService).Auditing(vipCreditsExchangeBill);
        }

        /// <summary>
        /// Requires the SaveDraft right, which the validator maps to the modify right for an
        /// existing bill and the create right for a new one. Each call is logged as a Modify
        /// operation.
        /// </summary>
        [WebMethod]
        [MethodAuthority(VipCreditsExchangeBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(VipCreditsExchangeBillInput VipCreditsExchangeBill)
        {
            try
            {
                return (VipCreditsExchangeBillAppService as ISaveBillCoreAppProvider<VipCreditsExchangeBillInput>).Save(VipCreditsExchangeBill);
            }
            catch (ValidationException v)
            {
                // Flattens the errors of every failed object into one list and returns it as a
                // normal result, so the client receives every message in a single response.
                return v.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// Builds revoke parameters from the bill's id and type plus the session's employee id. It
        /// passes them to an auditing provider resolved on each call.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(VipCreditsExchangeBillInput VipCreditsExchangeBill)
        {
            var param = new RevokeAuditParams();
            param.BillnumberID = VipCreditsExchangeBill.BillNumberId;
            param.BillType = VipCreditsExchangeBill.BillType;
            param.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }

        [WebMethod]
        public bool IsContainAudit(VipCreditsExchangeBillInput VipCreditsExchangeBill)
        {
            // Uses the same parameter type as RevokeAuditBill but leaves EID unset; only the bill
            // id and type reach the provider.
            var param = new RevokeAuditParams();
            param.BillnumberID = VipCreditsExchangeBill.BillNumberId;
            param.BillType = VipCreditsExchangeBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(param);
        }

        /// <summary>
        /// This and most lookups below are thin relays: each forwards its arguments to a single
        /// public app service call and returns the result unchanged.
        /// </summary>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// Requires the Pass right and is logged as a Pass operation. Validation failures come back
        /// as an error result, the same way as in Save.
        /// </summary>
        [WebMethod]
        [MethodAuthority(VipCreditsExchangeBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(VipCreditsExchangeBillInput VipCreditsExchangeBill)
        {
            try
            {
                return (VipCreditsExchangeBillAppService as IPassBillCoreAppProvider<VipCreditsExchangeBillInput>).Pass(VipCreditsExchangeBill);
            }
            catch (ValidationException v)
            {
                return v.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// Initialize also calls this to fill Context for a positive bill id, so it serves both the
        /// first render and later client requests.
        /// </summary>
        [WebMethod]
        public VipCreditsExchangeBillOutput LoadBill(long billnumberId)
        {
            return VipCreditsExchangeBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 刷新保存操作完成后的界面信息（当前仅构造一个空白单据数据）
        /// </summary>
        /// <param name="refreshparams">参数</param>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Unlike GetNewBillData, this forwards the client's header to NewBill along with the
            // bill type.
            var r = PublicAppService.NewBill(BillTypes, refreshparams);
            return r;
        }


        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            var result = GoodsPublicAppService.GetBillCode(bill);
            return result;
        }

        /// <summary>
        /// 获取业务员信息
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <param name="eid">人员ID</param>
        /// <returns>业务员信息</returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return GoodsPublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位应收应付合计
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <param name="sid">门店ID</param>
        /// <param name="cid">账户</param>
        /// <param name="billType">单据类型</param>
        /// <returns>应收应付合计</returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return GoodsPublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return GoodsPublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            var r = GoodsPublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
            return r;
        }

        /// <summary>
        /// 是否存在促销数据
        /// </summary>
        /// <returns>是否存在促销数据</returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            var r = PublicAppService.GetPtypeMainDataEntry(dto, param);
            return r;
        }
        //---------------------------------数据即将弃用的Method(Start)----------
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Always passes false as the second argument, whatever the client sends.
            var r = GoodsPublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
            return r;
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            var r = GoodsPublicAppService.GetBillHearderDiyData(billtype);
            return r;
        }

        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            var r = GoodsPublicAppService.GetPtypePrice(queryParam);
            return r;
        }

        /// <summary>
        /// 获取商品多单位信息
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <returns>商品多单位信息</returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Always asks for units under this page's bill type rather than a type sent by the
            // client.
            return GoodsPublicAppService.GetPtypeUnitInfo(pid, BillType.QP_CENTCHANGE_VCHTYPE);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype)
        {
            var r = GoodsPublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
            return r;
        }

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            var r = GoodsPublicAppService.GetGoodsNumberDataSource(param);
            return r;
        }

        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            var r = GoodsPublicAppService.GetBillVIPInfo(vipid);
            return r;
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the client's draft flag to a state: draft 1 gives state 0 and any other value
            // gives state 1. For example, draft = 0 asks about state 1.
            int istate = 0;
            if (draft == 1)
            {
                istate = 0;
            }
            else
            {
                istate = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, istate);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            var r = PublicAppService.GetSerialPtypeData(serialin);
            return r;
        }


        /// <summary>
        /// 获取单据头辅助信息
        /// </summary>
        /// <param name="billAssist">单据头辅助信息查询模型</param>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// GridColumnsConfig
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection Result = new FxGridColumnsConfigCollection();
            DataTable PtypeInfoRights = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);

            // Only the price and base columns are governed here; rows naming any other column add
            // nothing.
            List<string> ListControl = "price,base".Split(',').ToList();
            // A null rights table leaves the collection empty, so every column keeps its default
            // state.
            if (PtypeInfoRights != null)
            {
                for (int i = 0; i < PtypeInfoRights.Rows.Count; i++)
                {
                    // Each row carries the column name in field 0 and a lock value in field 1. An
                    // empty lock is skipped, and a non-empty one must be numeric for
                    // Convert.ToInt32.
                    string uppername = PtypeInfoRights.Rows[i][0].ToString();
                    string locked = PtypeInfoRights.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(locked))
                    {
                        int value = Convert.ToInt32(locked);
                        if (ListControl.Contains(uppername))
                        {
                            // Lock 1 adds the column with ReadOnly first and Hidden second, and
                            // lock 2 adds it the other way round. Any other value adds nothing;
                            // for example, a row (price, 2) adds price with Hidden first.
                            if (value == 1)
                            {
                                Result.Add(uppername, DatafieldStatus.ReadOnly, DatafieldStatus.Hidden);
                            }
                            else if (value == 2)
                            {
                                Result.Add(uppername, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }

            return Result;
        }


        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // This is the same call Initialize makes when no bill id is given, returning a blank
            // header for this bill type.
            BillHeaderDto dto = PublicAppService.NewBill(BillTypes);
            return dto;
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Reads the current bill id, the falg flag and IsIni from the client's hash, with -1,
            // 1 and false supplied as defaults. These go with this page's bill type to fetch the
            // neighbouring bill.
            var billnumberID = param.GetValue(BaseBillKey.billNumberID, -1L);
            var falg = param.GetValue(BaseBillKey.falg, 1);
            var isIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billnumberID, falg, isIni);
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {

            return PublicAppService.GetCustomerCode(bid, pid);
        }

        //---------------------------------数据即将弃用的Method(End)----------
    }
}
