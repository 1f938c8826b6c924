/*
 * Serves the web page for an outbound stock bill of type OTHEROUTBILL_VCHTYPE. The constructor
 * resolves two services and binds the bill-type one to that type. Initialize then puts either a
 * loaded bill or a new header into Context, along with page flags taken from user configuration.
 * Most web methods forward their arguments to PublicAppService or OtherOutBillAppService. Save and
 * Pass turn validation failures into result objects. CanAllModify runs a chain of database checks,
 * and GridColumnsConfig builds column states from a rights table.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using AutoMapper;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherOutBill
{
    /// <summary>
    /// The class is tagged to need a login, with OtherOutBillLimitValidator and the SeePage item as
    /// its authority provider. Save and Pass add their own MethodAuthority items on top of this.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(OtherOutBillLimitValidator), OtherOutBillPagePowerItem.SeePage)]
    public class OtherOutBill : BillBaseController<OtherOutBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // The getter returns the same constant on every call, so the constructor can read it
            // before any other state exists. Its integer form is passed to services and used as
            // the BillType SQL parameter elsewhere in this class.
            get { return BillType.OTHEROUTBILL_VCHTYPE; }
        }

        /// <summary>
        /// 其他出库单服务
        /// </summary>
        public IOtherOutBillAppService OtherOutBillAppService { get; }

        /// <summary>
        /// 公共服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 初始化部分服务实现
        /// </summary>
        public OtherOutBill()
        {
            // Bind must run right after Resolve, before any web method reaches the service, so
            // that LoadBill, Save, Pass and Auditing work against this bill type.
            this.OtherOutBillAppService = Resolve<IOtherOutBillAppService>();
            this.OtherOutBillAppService.Bind(this.BillTypes);

            // This instance is shared by nearly every web method below and by Initialize.
            this.PublicAppService = Resolve<IPublicAppService>();  //载入公共服务
        }

        /// <summary>
        /// 初始化控制变量------Data
        //  初始化页面---事件\元素样式\按钮--框架自动执行
        /// </summary>
        public override void Initialize()
        {
            //初始化表头数据
            //初始化页面变量
            base.Initialize();

            //根据billNumberID判断是新建单据还是载入单据

            if (pageParams.BillNumberId > 0)//载入单据
            {
                // A positive id loads the stored bill, and zero or a negative id falls through to
                // NewBill. Context["Bill"] therefore holds an OtherOutBillOutput on one path and
                // whatever NewBill returns on the other.
                var otherOutBill = OtherOutBillAppService.LoadBill(pageParams.BillNumberId, (int)BillTypes);
                Context["Bill"] = otherOutBill;
            }
            else                       //新建单据
            {
                var otherOutBill = PublicAppService.NewBill(BillTypes);
                Context["Bill"] = otherOutBill;
            }
            // Only IsShow equal to 1 selects MyFlexBlock with isshow false. Any other value,
            // including 0, selects MyFlexBlock2 with isshow true.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            #region 页面控制变量

            // The entries from here down to IsPass are fixed values, not read from settings. Only
            // the later entries depend on UserConfigSetting, MulStockSetting, VersionInfo or
            // LimitSetting.
            Context["CloseVisible"] = true;
            Context["Costing"] = "";
            Context["GridReadOnly"] = "";
            Context["IfChangeEmployee"] = false;//是否启用修改单据经手人

            // IfMultiCode copies the user setting directly.
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // MultiSelect is the negation of the barcode setting, so enabling
            // sameptypebtypesupportmulbarcode turns multi-select off.
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            // The goods-number, produce-date and valid-date flags each need both their user
            // setting and AllowDateGoodsnumberCosting. That service call is made once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // The multi-stock setting is looked up with the bill type's integer written as a
            // string. The flag is true only when the stored value equals 1.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString()) == 1;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IfUseSerial"] = true;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // This reads back the Context entry set on the line above, so the IsAccountQtyVisible
            // assignment must stay before it. Double units without account quantity visible gives
            // false.
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit && Convert.ToBoolean(Context["IsAccountQtyVisible"]);
            Context["IsPass"] = false;
            Context["PrintDraft"] = "";
            Context["PrintOrder"] = "";
            Context["QueryAtypeVisible"] = true;
            // SerialDropDown holds whatever SerialPrintDto.GetSerialPrint returns, for the serial
            // print control.
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            Context["SerialPrintVisible"] = true; //序列号打印按钮

            Context["ShowAuditBillProcess"] = false;
            Context["ShowGridComment"] = true;//表格中自定义列备注显示不显示
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit;
            Context["ShowPrintOrder"] = true;
            Context["ShowWarehouseoutday"] = false;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;//辅助列控制
            // IsT9Version takes the result of VersionInfo.IsS9Version().
            Context["IsT9Version"] = VersionInfo.IsS9Version();

            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;

            // This passes the upload-files limit from LimitSetting to the page.
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            #endregion
        }



        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="billnumberId">单据Id</param>
        /// <returns></returns>
        [WebMethod]
        public OtherOutBillOutput LoadBill(long billnumberId)
        {
            // Uses the same call as the load branch of Initialize, so the client can fetch a bill
            // without rebuilding the page.
            return OtherOutBillAppService.LoadBill(billnumberId, (int)BillTypes);
        }


        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="otherOutBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(OtherOutBillInput otherOutBill)
        {
            // Unlike Save and Pass, this method catches nothing, so a ValidationException thrown
            // by the service reaches the web method caller as an exception.
            return OtherOutBillAppService.Auditing(otherOutBill);
        }

        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="OtherOutBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(OtherOutBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(OtherOutBillInput OtherOutBill)
        {

            try
            {
                // Any id of zero or more stamps the current session's EID as Reviser before
                // saving. A negative id leaves Reviser as the client sent it.
                if (OtherOutBill.BillNumberID >= 0)
                {
                    OtherOutBill.Reviser = SessionManager.EID;
                }
                // The service result is passed back unchanged when no validation exception occurs.
                var result = OtherOutBillAppService.Save(OtherOutBill);
                return result;
            }
            catch (ValidationException ex)
            {
                // Flattens the Errors of every object carried by the exception into one list.
                // AsResult then returns it as the method's result, so the client gets errors as
                // data rather than a fault.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }

        /// <summary>
        /// 撤消审核
        /// </summary>
        /// <param name="OtherOutBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(OtherOutBillInput OtherOutBill)
        {
            // Copies only the bill's id and type from the input and adds the session EID. The
            // auditing provider is resolved fresh on each call.
            var param = new RevokeAuditParams();
            param.BillnumberID = OtherOutBill.BillNumberID;
            param.BillType = OtherOutBill.BillType;
            param.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(param);
        }

        /// <summary>
        /// 判断此单据是否引用过
        /// </summary>
        /// <param name="OtherOutBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(OtherOutBillInput OtherOutBill)
        {
            // Builds the same parameters as RevokeAuditBill but leaves EID unset, and returns the
            // provider's answer directly.
            var param = new RevokeAuditParams();
            param.BillnumberID = OtherOutBill.BillNumberID;
            param.BillType = OtherOutBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(param);
        }

        /// <summary>
        /// Forwards to the stock cost lookup, with qty typed as int here and as decimal in
        /// GetCostPrice.
        /// </summary>
        [WebMethod]
        public decimal GetStockCostPrice(int pid, int kid, int qty)
        {
            // The service is given the product, stock and quantity ids exactly as received.
            return PublicAppService.GetStockCostPrice(pid, kid, qty);
        }

        /// <summary>
        ///单据放弃处理
        /// </summary>
        /// <param name="OtherOutBill"></param>
        /// <returns></returns>
        [MethodAuthority(OtherOutBillPagePowerItem.Pass)]
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(OtherOutBillInput OtherOutBill)
        {
            try
            {
                // Same pattern as Save: validation failures come back as a result, and other
                // exceptions propagate.
                return OtherOutBillAppService.Pass(OtherOutBill);
            }
            catch (ValidationException ex)
            {

                // Same flattening of every object's Errors into one result list as in Save.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }

        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns an object typed as object, so its shape depends entirely on typeid and type.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 保存，审核后刷新界面上显示的参数
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh header from the bill type and the client's values. It then copies
            // OtherInOutType and OtherTypeFullName from the input, so the refreshed header keeps
            // the client's choice for those two fields.
            BillHeaderDto dto = PublicAppService.NewBill(this.BillTypes, refreshparams);
            dto.OtherInOutType = refreshparams.OtherInOutType;
            dto.OtherTypeFullName = refreshparams.OtherTypeFullName;

            return dto;
        }

        /// <summary>
        /// Forwards the sid and the caller's billType, not this page's type.
        /// </summary>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }



        /// <summary>
        /// 判断该单据是否需要弹出打印提示
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">是否草稿单</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to flag 0, and every other value maps to 1. For example,
            // draft 0 and draft 2 both send 1.
            int iflag = 0;
            if (draft == 1)  //草稿
            {
                iflag = 0;
            }
            else //审核
            {
                iflag = 1;
            }

            return PublicAppService.IsPrintTipRequired(billtype, iflag);
        }
        /// <summary>
        /// Forwards the four ids unchanged to the service.
        /// </summary>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }



        /// <summary>
        /// 新建时获取默认单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The code is produced entirely by the service from the incoming BillCodeDto.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取往来单位经手人信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Passes both the partner id and the employee id to the service.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// Forwards the partner id unchanged.
        /// </summary>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }



        /// <summary>
        /// 只有一个货位时返回货位信息
        /// </summary>
        /// <param name="pid">商品Id</param>
        /// <param name="kid">仓库id</param>
        /// <param name="itemid">属性id</param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // When the client omits billtype, NOT_VCHTYPE is sent rather than this page's bill
            // type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }


        /// <summary>
        /// Passes false as the service's second argument, unlike the other two list methods below,
        /// which take only the list.
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }


        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Takes and returns PtypeStockDto lists, like the two neighbouring methods.
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }


        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 通过人员ID获取人员基本资料
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            // Returns the service's EmployeeDto for the given id.
            return PublicAppService.GetEmployeeInfo(eid);
        }


        /// <summary>
        /// 获取生产/有效日期数据源
        /// 由于日期和货号功能需要确定具体的商品、往来单位后才能查询年结存以外保留的出入库明细记录,故而没法在界面UI层一次性读取,因此需要新建一个方法
        /// 注意：UI层使用GoodsNumberDOList[i].Children 获取该商品的货号子实体对象
        /// </summary>
        /// <param name="param">必选参数：BID,PID,KID,AllowZero,Flag</param>
        /// <returns>
        /// 每个入库对象的 Children属性，存储该入库对应的货号childern集合
        /// </returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // The doc comment names BID, PID, KID, AllowZero and Flag as required. This method
            // passes param through without checking any of them.
            return PublicAppService.GetGoodsNumberDataSource(param);
        }


        /// <summary>
        /// 获取科目明细
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Both the id string and the name string go to the service as received.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取单价的相关信息
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            // The whole query object is handed to the service.
            return PublicAppService.GetPtypePrice(queryParam);
        }


        /// <summary>
        /// 读取商品信息获取默认单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unlike GetPtypeUnitInfoByMUID, this passes the page's bill type along with the
            // product id.
            return PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }


        /// <summary>
        /// 根据输入条件搜索PType
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns the service's detail list for the chosen products.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获取是否存在特价/特批数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // Takes no arguments and returns the service's flag as is.
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 输入表格商品时的出入库取值接口
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Sends both the product rows and the current header, so the returned stock, cargo and
            // account values can depend on header fields.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取指定商品的序列号信息
        /// </summary>
        /// <param name="serialParam">序列号查询参数</param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // Returns the serial list for the given query object.
            return PublicAppService.GetSerialInfos(serialParam);
        }
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // The quantity here is decimal, whereas GetStockCostPrice takes an int.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            // Looks up units by product and unit id without the bill type.
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 获取商品代码    含多属性
        /// </summary>
        /// <param name="inputCode">查询条件</param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // The raw input text goes straight to the service.
            return PublicAppService.GetPTypeCode(inputCode);
        }


        /// <summary>
        /// 根据不同的搜索条件返回序列号列表
        /// </summary>
        /// <param name="serialin">序列号搜索条件</param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // Returns serial rows for the search object as given.
            return PublicAppService.GetSerialPtypeData(serialin);
        }


        /// <summary>
        /// 获取辅助核算项
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The service receives the caller's BillAssist object and returns one.
            return PublicAppService.GetBillAssist(billAssist);
        }


        /// <summary>
        /// Not a web method; this implements IGridConfigColumns. Rows from the rights table give a
        /// column name in field 0 and a control number in field 1, and only names in the list below
        /// are acted on. For example, ("virtualstockqty","1") becomes read-only and visible, "2"
        /// becomes editable and visible, and other numbers add nothing. With no table, the virtual
        /// stock column is hidden only when virtual stock is off.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection collection = new FxGridColumnsConfigCollection();

            // The table is fetched for the config id and the current session's employee.
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // This setting is consulted only in the branch where the rights table is null.
            bool isPtypeVirtualStockQty = UserConfigSetting.PtypeVirtualStock;//是否启用虚拟库存管理
            // Splitting on the comma yields the virtual stock column name plus an empty entry from
            // the trailing comma. Names are compared exactly against this list.
            List<string> isPtypeVirtualStockList = "virtualstockqty,".Split(',').ToList();//虚拟库存数量列
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string colHandlerName = dt.Rows[i][0].ToString(); //列名称
                    string isControllerStr = dt.Rows[i][1].ToString();//权限控制
                    // Rows with an empty control value are skipped before any conversion.
                    if (!string.IsNullOrEmpty(isControllerStr))
                    {
                        // Non-numeric control text makes Convert.ToInt32 throw, and nothing in
                        // this method catches it.
                        int controlNum = Convert.ToInt32(isControllerStr);
                        if (isPtypeVirtualStockList.Contains(colHandlerName))
                        {
                            if (controlNum == 1)
                            {
                                collection.Add(colHandlerName, DatafieldStatus.ReadOnly, DatafieldStatus.Visible);
                            }
                            else if (controlNum == 2)
                            {
                                collection.Add(colHandlerName, DatafieldStatus.Editable, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            else
            {
                if (!isPtypeVirtualStockQty)//不启用虚拟库存时隐藏虚拟库存列
                {
                    collection.AddVisible("virtualstockqty", false);
                }
            }

            return collection;
        }


        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The flag is written onto the shared service instance before NewBill runs, so NewBill
            // sees it. It stays set on that instance until it is assigned again.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false, and the service
            // receives them along with this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, isIni);
        }



        /// <summary>
        /// 获取往来单位自编码以及生产企业自编码
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            // Returns the service's hash object for the partner and product pair.
            return PublicAppService.GetCustomerCode(bid, pid);
        }






        /// <summary>
        /// 载入其他单据明细
        /// </summary>
        /// <param name="dto">查询条件</param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Forwards the query object to the service.
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// 判断单据是否能全面修改
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public string CanAllModify(long billnumberId)
        {
            // Returns an empty string when the bill may be fully modified, otherwise the message
            // from the last check that set one. Each query opens and disposes its own database
            // context.
            string msg = string.Empty;
            try
            {
                // First check: if no row matches this id and bill type, msg is set. The next check
                // still runs but cannot clear it.
                string dsql = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
                 ";

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    // The bill type parameter is always this page's type, not the stored bill's.
                    paras.Add("@intBillNumberID", billnumberId);
                    paras.Add("@intBillType", (int)BillType.OTHEROUTBILL_VCHTYPE);
                    IHashObject result = db.SelectFirstRow(dsql, paras);
                    if (result == null || result.Count <= 0)
                    {
                        msg = "单据不存在，不能全面修改！";
                    }
                }

                //判断是否年结存保留下来的单据
                dsql = @"SELECT  BillNumberID
                FROM Bill_StockIndex
			    WHERE BillNumberID=@intBillNumberId AND BillType=@intBillType
			    AND RedWord=0 AND IfYearBill=1
                 ";
                // Rows with RedWord 0 and IfYearBill 1 are retained year-end bills. A match
                // replaces any earlier message with this one.
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@intBillNumberID", billnumberId);
                    paras.Add("@intBillType", (int)BillType.OTHEROUTBILL_VCHTYPE);
                    IHashObject result = db.SelectFirstRow(dsql, paras);
                    if (result != null && result.Count > 0)
                    {
                        msg = "年结存保留下来的单据，不能全面修改！";
                    }
                }

                // The date and costing checks run only when neither earlier check set a message.
                // By this point the bill row exists, so reading billdate below finds a row.
                if (msg == string.Empty)
                {
                    DateTime billdate;
                    DateTime startdate;
                    DateTime frozendate;
                    dsql = @"SELECT billdate FROM Bill_StockIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype ";
                    using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var paras = new SqlDbParameters();
                        paras.Add("@billnumberid", billnumberId);
                        paras.Add("@billtype", (int)BillType.OTHEROUTBILL_VCHTYPE);
                        // Indexes the first row directly, with no null check, unlike the
                        // frozen-date and costing queries below.
                        billdate = Convert.ToDateTime(db.SelectFirstRow(dsql, paras)["billdate"]);
                    }


                    // Reads the start date of the current period row for the user's SID. If no row
                    // matches, the indexer throws and the catch block returns that exception's
                    // message.
                    dsql = @"SELECT startdate FROM Sys_MonthProc WHERE SID=@SID AND MonthNo='本期'";
                    using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var paras = new SqlDbParameters();
                        paras.Add("@SID", UserInfoSetting.SID);
                        startdate = Convert.ToDateTime(db.SelectFirstRow(dsql, paras)["startdate"]);
                    }

                    // A bill dated before the current period's start date cannot be fully
                    // modified. For example, a bill one day before the start is refused here.
                    if (billdate < startdate)
                    {
                        msg = "单据录单日期小于本期开始日期，不能全面修改!";
                    }

                    if (msg == string.Empty)
                    {
                        // HAVING removes the single aggregate row when no frozen date exists. The
                        // query then returns no row, which the next line turns into an empty
                        // HashObject so the check is skipped.
                        dsql = @"SELECT MAX(frozendate)  frozendate FROM Sys_FrozenBusiness WHERE  frozendate IS NOT NULL
                                    HAVING MAX(frozendate)IS NOT NULL";
                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var result = (db.SelectFirstRow(dsql)) ?? new HashObject();
                            if (result.Count != 0)
                            {
                                frozendate = Convert.ToDateTime(result["frozendate"]);
                                // The frozen-date check applies only if the period check left msg
                                // empty. A bill dated earlier than the latest frozen date is
                                // refused.
                                if (billdate < frozendate)
                                {
                                    msg = "单据日期小于业务冻结时间，不能全面修改!";
                                }
                            }
                        }
                    }


                    if (msg == string.Empty)
                    {
                        // Concatenates the full names of at most three products on this bill whose
                        // CostingMethod is not 0 or 2, each followed by a tab. It then trims the
                        // result, giving an empty string when no such product exists.
                        dsql = @"
                                    DECLARE
	                                    @a		VARCHAR(MAX)

                                    SELECT @a=''

                                    SELECT @a+=a.FullName+'	'
                                    FROM
                                    (
	                                    SELECT TOP 3 b.FullName  FROM Bill_OtherInOutBill a 
	                                    INNER JOIN Bas_PType b ON a.PID=b.PID
                                        WHERE a.BillNumberID=@billnumberid AND a.BillType=@billtype AND b.CostingMethod NOT IN (0,2)
                                    ) a

                                   SELECT @a=LTRIM(RTRIM(ISNULL(@a,'')))

                                   SELECT @a FullName
                                    ";

                        using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            var paras = new SqlDbParameters();
                            paras.Add("@billnumberid", billnumberId);
                            paras.Add("@billtype", (int)BillType.OTHEROUTBILL_VCHTYPE);
                            // A missing row becomes an empty HashObject, so Count 0 skips the name
                            // check rather than throwing.
                            var result = (db.SelectFirstRow(dsql, paras)) ?? new HashObject();
                            if (result.Count != 0)
                            {
                                string fullname = string.Empty;
                                fullname = Convert.ToString(result["fullname"]);
                                // Any listed names go into the message, so the client sees up to
                                // three offending products.
                                if (fullname != "")
                                {
                                    msg = "单据中存在不是移动加权/全月平均的商品【" + fullname + "】等，不能全面修改!";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including conversion or missing-row failures in the queries
                // above, comes back as its Message text in place of a refusal message.
                msg = ex.Message;
            }

            // The caller treats an empty string as permission and any other text as the reason for
            // refusal.
            return msg;
        }
    }
}
