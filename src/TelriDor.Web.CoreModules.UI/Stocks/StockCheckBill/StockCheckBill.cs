/*
 * Backs the stock check bill page. It loads or creates the bill in Initialize, saves and posts it,
 * deletes drafts, and answers the many Ajax lookups the bill screen makes. The constructor
 * resolves the check bill service, binds it to the stock check bill type, and resolves the public
 * bill service; almost every web method is a thin pass-through to one of these two. Initialize
 * fills the page context with the bill and with visibility flags taken from user configuration and
 * limit settings. GridColumnsConfig decides how the quantity columns appear, and DeleteBill runs
 * its own database transaction.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill
{
    /// <summary>
    /// Page access is tied to StockCheckBillLimitValidator for the SeePage power item.
    /// </summary>
    [TelriDor.Web.Core.Operator.Power.AuthorityProviderAttribute(typeof(TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill.StockCheckBillLimitValidator), StockCheckBillPagePowerItem.SeePage)]
    // 库存盘点单类
    [Galbenia.Web.Script.NeedLoginAttribute]
    public class StockCheckBill : TelriDor.Web.Core.Pages.BillBaseController<TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill.StockCheckBillPageParams>, TelriDor.Web.Core.Pages.IBillPages, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns
    {
        /// <summary>
        /// The bill type is fixed to the stock check type. It is reused for binding the service,
        /// creating new bills, unit lookups and moving to the previous or next bill.
        /// </summary>
        public TelriDor.Web.Models.BillType BillTypes
        {
            get
            {
                return TelriDor.Web.Models.BillType.StockCheck_VCHTYPE;
            }
        }
        //依赖注入库存盘点单业务
        public TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.IStockCheckBillAppService StockCheckBillAppService { get; }
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public StockCheckBill()
        {
            StockCheckBillAppService = base.Resolve<TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.IStockCheckBillAppService>();
            // Binding happens once per page instance, right after resolution, so the check bill
            // service is tied to the stock check type before Initialize, LoadBill, Save or Pass
            // use it.
            StockCheckBillAppService.Bind(this.BillTypes);
            PublicAppService = base.Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // A positive BillNumberId opens an existing bill through the check bill service; zero
            // or a negative value builds a new empty bill through the public service.
            if (base.pageParams.BillNumberId > 0)
            {
                long billnumberId = base.pageParams.BillNumberId;
                StockCheckBillOutput Bill = StockCheckBillAppService.LoadBill(billnumberId);
                base.Context["Bill"] = Bill;
            }
            else
            {
                base.Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            base.Context["countmqtyVisible"] = true;
            base.Context["IfDoubleUnit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["DoubleUnit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            // The main-unit quantity columns are always shown, while the counted, book and stock
            // quantity columns for the other units follow the DoubleUnit setting.
            base.Context["countnqtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["countqtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["GridReadOnly"] = "";
            base.Context["IfChangeEmployee"] = false;
            base.Context["IfNotQP"] = false;
            base.Context["issid"] = false;
            base.Context["IfUseCargoSpace"] = TelriDor.Web.Config.UserConfigSetting.mngcargospace;
            // Batch number, production date and valid date flags each need both the user setting
            // and the public service's costing permission; either one being false turns the flag
            // off.
            base.Context["IfUseGoodsNumber"] = (TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["IfUseProduceDate"] = (TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["IfUserFreeCustom"] = TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            base.Context["IfUseValidDate"] = (TelriDor.Web.Config.UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["MergeQtyVisible"] = false;
            base.Context["mqtyVisible"] = true;
            base.Context["nqtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["qtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            // This empty value is replaced at the end of Initialize by the serial print options,
            // so the page always receives the print list.
            base.Context["SerialDropDown"] = "";
            base.Context["costing"] = TelriDor.Web.Config.UserConfigSetting.Costing;
            base.Context["IsT9Version"] = VersionInfo.IsS9Version();
            // Serial checking is enabled only when serial relations and serial management are both
            // switched on.
            base.Context["IfSerialCheck"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.mngSerial;
            base.Context["type"] = base.pageParams.type;
            //产品是否编辑权限
            base.Context["ShowBillIsCustom"] = true;

            //statistics
            base.Context["stockmqtyVisible"] = true;
            base.Context["stocknqtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["stockqtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            base.Context["isVisible"] = TelriDor.Web.Config.UserConfigSetting.serialRelation;
            base.Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_STOCKCHECK_PRINT; // 打印权限设置
            base.Context["isImport"] = TelriDor.Web.Config.LimitSetting.LIMIT_STOCKCHECK_EXPORT;  // 导出权限设置

            //序列号打印内容
            base.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
        }
        /// <summary>
        /// 保存库存盘点单
        /// </summary>
        /// <param name="StockCheckBill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [TelriDor.Web.Core.Operator.Power.MethodAuthority(StockCheckBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public TelriDor.Web.Core.Billings.BillResultOutput Save(TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.StockCheckBillInput StockCheckBill)
        {
            try
            {
                // Validation failures are turned into an error result below; any other exception
                // propagates to the Ajax caller.
                return StockCheckBillAppService.Save(StockCheckBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException validationException)
            {
                // Errors from every invalid object are flattened into a single list before being
                // wrapped as the result.
                return validationException.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillResultOutput Pass(TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.StockCheckBillInput StockCheckBill)
        {
            try
            {
                // Posting goes through the check bill service and handles validation errors the
                // same way Save does.
                return StockCheckBillAppService.Pass(StockCheckBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException validationException)
            {
                return validationException.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 得到单据相关业务员、公司名称等
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        /// <summary>
        /// 刷新保存之后UI
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a new stock check bill header from the header the screen sends after a save,
            // so the screen can start the next bill.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }
        /// <summary>
        /// 选择商品再次进行二次查询获取明细数据
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        /// <summary>
        /// 判断单据中所选商品是否已存在促销方案
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// 获取商品档案选择查询分页标准数据
        /// 因为不同的单据展示的属性（字段）不同
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(
    List<InSearchPTypeListInput> dto,
    BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        /// <summary>
        /// 获取账户档案（结算账户）信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        /// <summary>
        /// 获取往来单位应收信息(预收款，欠款余额在预收明细表)
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 通过客户取对应单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 根据往来单位id得到对应业务员名称
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// 获取往来单位信息（文本框模式）
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取商品‘唯一货位’库存信息
        /// </summary>
        /// <param name="pid">商品ＩＤ</param>
        /// <param name="kid">仓库ID</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        /// <summary>
        /// 获取商品可用库存及虚拟可用库存
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(
            List<PtypeStockDto> ptypeList)
        {
            // The second argument is fixed to false here, whereas MultGoodsStocksQTY below calls a
            // separate one-argument method of the public service.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取单商品可用库存，单次获取（库存档案业务）
        /// 业务类型：A：销售报价，B.销售订单，C.零售订单，D.采购请购单，E.采购订单，
        /// F.进货通知单 G.其他进货通知单 W.库存盘点单 Z.库存调价单
        /// 
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(
            List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 根据员工id得到对应员工信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 获取商品的批号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        /// <summary>
        /// 判断账户是否已被停用 若停用则提示，并将账户赋值为默认账户
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }
        /// <summary>
        /// 获取单据表头自定义字段DIY数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }
        /// <summary>
        /// 商品多属性更改时给单据存储参数赋值
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public dynamic GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 获取商品对应价格方案价格
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 获取商品计量单位
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unit information is always requested for the stock check bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }
        /// <summary>
        /// 加载关联单据表头与明细
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<OrderBillDto> LoadOrderBill(List<OrderBillIDDto> orderIDs)
        {
            // Related bills are loaded for the stock check type, the same value BillTypes returns.
            return PublicAppService.LoadOrderBill(orderIDs, BillType.StockCheck_VCHTYPE);
        }
        /// <summary>
        /// 判断员工是否已经被删除
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool ValidEtypeIsDelete(int eid)
        {
            return PublicAppService.ValidEtypeIsDelete(eid);
        }
        /// <summary>
        /// 点击多账户获取多账户信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 获取序列号信息
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 多序列号加载
        /// </summary>
        /// <param name="kid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetAllSerialInfos(int kid, int pid)
        {
            return PublicAppService.GetAllSerialInfos(kid, pid);
        }
        /// <summary>
        /// 根据单位id得到单位
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }
        /// <summary>
        /// 根据条码匹配对应商品
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Starts empty; only columns with a recognised visibility code are added, so a null
            // table or unmatched rows leave it empty.
            FxGridColumnsConfigCollection ret = new FxGridColumnsConfigCollection();

            // Visibility rows are fetched for this grid configuration and the current employee.
            var controlisvisitdata = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these nine quantity columns can be controlled here; rows for any other column
            // name are ignored.
            var dateGridColumns = "stockmqty,stockqty,stockfloatqty,mqty,qty,floatqty,countmqty,countqty,countnqty".Split(',').ToList();
            if (controlisvisitdata != null)
            {
                for (int i = 0; i < controlisvisitdata.Rows.Count; i++)
                {
                    // Each row holds the column name in its first cell and a visibility code in
                    // its second.
                    var keys = controlisvisitdata.Rows[i][0].ToString();
                    var values = controlisvisitdata.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(values))
                    {
                        // The code is converted with Convert.ToInt32, so non-numeric text throws a
                        // FormatException and ends the whole method.
                        int iValue = Convert.ToInt32(values);
                        if (dateGridColumns.Contains(keys))
                        {
                            // For example, the row ("countqty", "1") adds countqty as
                            // Visible/Visible, ("countqty", "2") adds it as Hidden/Visible, and
                            // any other code adds nothing for that column.
                            if (iValue == 1)
                            {
                                ret.Add(keys, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (iValue == 2)
                            {
                                ret.Add(keys, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }

                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 判断单据是否需要进行“打印提示”
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {

            // Maps the screen's draft flag to the status the public service expects: draft 1 gives
            // status 0, and every other value, including 0 and 2, gives status 1.
            int status = 0;
            if (draft == 1)//草稿单
            {
                status = 0;
            }
            else
            {
                status = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, status);
        }


        /// <summary>
        /// 加载单据对象信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public StockCheckBillOutput LoadBill(long billnumberId)
        {
            return StockCheckBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// 获取单据对象信息
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag is stored on the public service instance before NewBill is called, so
            // the new bill is built with this request's value; it defaults to false when absent.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 得到上一张或下一张盘点单
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // The defaults are -1 for a missing billNumberID, 1 for a missing "falg" key and false
            // for IsIni. The three values are passed on with the stock check bill type.
            var currentBillNumberID = param.GetValue<long>("billNumberID", -1);
            var flag = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, currentBillNumberID, flag, isIni);
        }

        /// <summary>
        /// 查询序列号数据
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        /// <summary>
        /// 获取出入库的截止日期
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetStockQtyEndDate()
        {
            // Always returns the current server time, formatted by FormatCN.
            return DateTime.Now.FormatCN();
        }

        /// <summary>
        /// 单据删除
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultInfo DeleteBill(Int64 billnumberid, Int32 billtype, string billcode)
        {
            ResultInfo result = new ResultInfo();
            BillDeleteService bll = new BillDeleteService();
            // A bill that is already gone is reported with Code "SUCCESS", so deleting the same
            // bill twice does not show an error.
            if (!bll.IfBillExist(billnumberid, billtype))
            {
                result.Msg = "该单据不存在或已被删除，请确认后重试！";
                result.Code = "SUCCESS";
                return result;
            }
            // The delete permission is checked only after the existence check, so a missing bill
            // never reaches this error.
            if (!LimitSetting.LIMIT_STOCKCHECK_BILL_DELETE)
            {
                result.Code = "ERROR";
                result.Msg = "单据删除失败，没有“盘点单删除”的权限！";
                return result;
            }
            // The context comes from the factory, and the using block disposes it on every return
            // path, including the catch branch.
            var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create();
            using (context)
            {
                try
                {
                    context.BeginTransaction();
                    // The history copy is written first and is given the open context, so it is
                    // inside the transaction that is committed or rolled back below.
                    bll.InsertHistoryBill(billnumberid, billtype, billcode, 0, 0, SessionManager.EID, context);
                    SqlDbParameters paragms = new SqlDbParameters();
                    paragms.Add("@billNumberids", billnumberid);
                    paragms.Add("@OperatoreId", SessionManager.EID);
                    paragms.Add("@Ip", BillOperationLogHandler.GetIP());
                    // The stored procedure reports its outcome through this Int32 output
                    // parameter, which is read after the call.
                    paragms.Add("@returnValue", "", System.Data.DbType.Int32, ParameterDirection.Output);
                    // The delete procedure runs on the same transaction and is passed 3600 as its
                    // timeout argument.
                    context.Execute("Gp_DelStockCheckDraft", paragms, context.Transaction, 3600, CommandType.StoredProcedure);
                    // Only a return value of 0 commits. Any other value rolls back both the
                    // history insert and the procedure's work, and reports a failure that includes
                    // the bill code.
                    if (paragms.Get<Int32>("returnValue") == 0)
                    {
                        result.Msg = "单据【" + billcode + "】删除成功！";
                        result.Code = "SUCCESS";
                        context.Commit();
                    }
                    else
                    {
                        context.Rollback();
                        result.Code = "ERROR";
                        result.Msg = "单据【" + billcode + "】删除失败！";
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception is logged with its message, the transaction is rolled back,
                    // and a generic failure message is returned instead of the exception.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    context.Rollback();
                    result.Code = "ERROR";
                    result.Msg = "单据删除失败！";
                    return result;
                }
            }
        }
    }
}
