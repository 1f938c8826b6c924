/*
 * Serves the combination order bill page. Initialize puts either a loaded or a blank bill into
 * Context, along with a large set of display and feature flags for the page, and the WebMethod
 * members answer the page's later calls. Nearly all lookups (prices, stock, units, customers,
 * employees, accounts) pass straight to IPublicAppService, while saving and loading go through
 * ICombinationOrderBillAppService. Stopping and releasing order details call stored procedures
 * directly and turn their return codes into message text. GridColumnsConfig decides for each grid
 * column whether it is editable or read-only, using per-employee settings. Both services are
 * resolved once in the constructor, and every method relies on them being set there.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using System.Data;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationOrderBill
{
    /// <summary>
    /// 组合订单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(CombinationOrderBillLimitValidator), CombinationOrderBillPagePowerItem.SeePage)]
    public class CombinationOrderBill : BillBaseController<CombinationOrderPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型   组合订单
        /// 12中止明细时需要传递参数
        /// </summary>
        public BillType BillTypes => BillType.COMBINATION_ORDERBILL_VCHTYPE;

        /// <summary>
        ///  非泛型化的服务接口
        /// </summary>
        public ICombinationOrderBillAppService CombinationOrderBillAppService { get;  }

        /// <summary>
        /// 公用服务接口
        /// </summary>
        public IPublicAppService PublicAppService { get;  }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CombinationOrderBill()
        {
           
            // Both services are get-only properties, so this constructor is the only place they
            // can be assigned; the methods below use them without further checks.
            this.CombinationOrderBillAppService = this.Resolve<ICombinationOrderBillAppService>();
            this.PublicAppService = this.Resolve<IPublicAppService>();           
        }

        /// <summary>
        /// 单据初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // With no page parameters the page opens on a blank bill of this type. With
            // parameters, a positive BillNumberId loads that saved bill, and an id of zero or less
            // falls back to a blank bill.
            if (this.pageParams == null)
            {
                //上下文映射
                this.Context["Bill"] = this.PublicAppService.NewBill(this.BillTypes);
            }
            else
            {
                // ModifyAuditBill is compared with 1, so only that exact value marks the loaded
                // output as an audited bill being modified; the call goes to the two-argument
                // LoadBill overload.
                if (this.pageParams.BillNumberId > 0)
                {
                    //上下文映射
                    this.Context["Bill"] = this.LoadBill(this.pageParams.BillNumberId, this.pageParams.ModifyAuditBill == 1);
                }
                else
                {
                    //上下文映射
                    this.Context["Bill"] = this.PublicAppService.NewBill(this.BillTypes);
                }
            }

            //是否期初
            this.Context["IsIni"] = false;

            //默认值是否按客户设置
            this.Context["PriceStyle"] = false;

            //获取默认价格类型信息
            this.Context["PriceInfo"] = this.PublicAppService.GetPriceInfo((int)this.BillTypes);

            //获取是否启用双单位
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            //是否启用折扣
            this.Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            //是否启用税金
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            //是否启用外币税金
            this.Context["HasCTax"] = UserConfigSetting.IsForeignCurrency
                && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            //是否启用外币折扣
            this.Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency
                && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            //是否启用外币
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            // The four flags just above follow Gridtype: 4 sets both HasDiscount and HasTax, 1
            // sets tax only, 2 sets discount only, and any other value sets neither. The
            // foreign-currency variants also require IsForeignCurrency.
            this.Context["IsVipVisible"] = true;

            //用户是否有权限更改业务员
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            //配置是否使用库存查询
            this.Context["ifPtypeVirtualStock"] = this.PublicAppService.GetBillGridVisibleControlAccurateRight((int)this.BillTypes, "virtualstockqty", SessionManager.EID);

            //当前配置是否使用虚拟库存数量
            this.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;

            //获取当前账套币种
            this.Context["Currencies"] = this.PublicAppService.GetAccountCurrency();
            //当前配置是否使用多明细功能
            this.Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)this.BillTypes).ToString()) == 1;

            //更多配置
            ////是否使用货号
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
            //是否使用生产日期
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            //是否使用有效期天数
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && this.PublicAppService.AllowDateGoodsnumberCosting();
            //启用货位
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;

            //自定义项
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

            //启用多助记码
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            //初始化项
            this.Context["ShowGridMUnitCode"] = true;

            //配置项
            this.Context["PtypeStates"] = PtypeStatesDto.GetPtypeStates();
            //是否序列号
            this.Context["IfUseSerial"] = true;

            //设置账面库存
            this.Context["IsAccountQtyVisible"] = true;
            // Both book-stock columns are always shown here; unlike virtual stock, they are not
            // tied to a user setting.
            this.Context["IsUnitAccoutQtyVisible"] = true;

            //是否显示表身单击审核进度
            this.Context["ShowAuditBillProcess"] = true;
            // Audit progress and order printing are always enabled on this page, whatever the user
            // settings.
            this.Context["ShowPrintOrder"] = true;

            //是否显示结单状态
            this.Context["CloseVisible"] = true;

            //是否显示表格参照基本单位和基本数量
            this.Context["BasicUnitVisible"] = false;
            // Base unit and base quantity are always hidden in the grid reference.
            this.Context["BasicUnitNumVisible"] = false;

            //表格是否只读
            this.Context["GridReadOnly"] = false;

            //启用序列号
            this.Context["IsMngSerial"] = UserConfigSetting.mngSerial;

            //是否结账
            this.Context["IsPass"] = false;
            //是否显示分摊费用
            this.Context["ShowShareFee"] = false;
            //是否显示未完成数量
            this.Context["ShowNoCompleteQty"] = false;
            //是否显示摘要
            this.Context["ShowGridComment"] = false;
            // The PriceStyle entry written just after this replaces the false value set earlier in
            // the method, so the page receives the value returned by GetPriceStyle.
            this.Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            //获取默认定价方案的方式
            this.Context["PriceStyle"] = this.PublicAppService.GetPriceStyle((int)this.BillTypes);
            // PrePrices is the full price type list. IsStopDetails, set next, is true only when
            // page parameters exist and IsStop equals 1.
            this.Context["PrePrices"] = this.PublicAppService.GetPriceTypeList();
            //是否是中止明细请求进入 即回看
            this.Context["IsStopDetails"] = this.pageParams != null && this.pageParams.IsStop == 1;
        }

        #region 分页选择 刷新常规字段

        /// <summary>
        /// 刷新界面,联动列表参照传值
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh bill header for this bill type, seeded from the header values the
            // page sends after a save.
            return this.PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        #endregion 分页选择 刷新常规字段

        #region 打印

        /// <summary>
        /// 保存后自动打印配置判断
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype ,int draft)
        {
            // A draft value of 1 maps to state 0, and every other value, 0 included, maps to state
            // 1. For example, draft 0 gives 1 and draft 2 gives 1 before the print-tip lookup.
            int statfulState = 0;
            if (draft == 1)
            {
                statfulState = 0;
            }
            else
            {
                statfulState = 1;
            }
            return this.PublicAppService.IsPrintTipRequired(billtype, statfulState);
        }
        #endregion

        #region 获取科目信息(SID)

        /// <summary>
        /// 获取科目信息(SID)
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType) => this.PublicAppService.GetAtypeInfo(sid, billType);

        #endregion

        #region 获取往来单位信息(BID)

        /// <summary>
        /// 获取往来单位信息(BID)
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType) => this.PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);

        #endregion

        #region 获取单据单号

        /// <summary>
        /// 获取单据单号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill) => this.PublicAppService.GetBillCode(bill);


        #endregion

        #region 获取往来单位对应的业务员信息(EID)

        /// <summary>
        /// 获取往来单位对应的业务员信息(EID)
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid) => this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);

        #endregion

        #region 获取往来单位信息(BID)

        /// <summary>
        /// 获取往来单位信息(BID)
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid) => this.PublicAppService.GetBtypeInfo(bid);

        #endregion

        #region 获取只含有货位的商品信息

        /// <summary>
        /// 获取只含有货位的商品信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
        => this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, 0);

        //用于单据保存前初始化库存信息
        /// <summary>
        /// 用于单据保存前获取多个商品库存信息(不需要授权)
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList) => this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);


        //用于单据保存前初始化库存信息
        /// <summary>
        /// 用于单据保存前获取多个商品库存信息(不需要授权)
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList) => this.PublicAppService.MultGoodsStocksQTY(ptypeList);

        /// <summary>
        /// 用于单据保存前获取多个商品可用库存信息(不需要授权)
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList) => this.PublicAppService.MultGoodsVirtualStockQty(ptypeList);


        /// <summary>
        /// 根据EID获取业务员信息(EID)
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid) => this.PublicAppService.GetEmployeeInfo(eid);

        /// <summary>
        /// 获取货号数据集
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param) => this.PublicAppService.GetGoodsNumberDataSource(param);

        /// <summary>
        /// 判断从来往科目跳入来往账目的科目是不是在来往账目中，不在的话需要在弹窗中进行的认定,返回来往科目的名称
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(String aids, String afullnames) => this.PublicAppService.GetAccounIsUse(aids, afullnames);

        /// <summary>
        /// 获取单据表头自定义项数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype) => this.PublicAppService.GetBillHearderDiyData(billtype);

        /// <summary>
        /// Both arguments go to the shared service unchanged, and its result is returned as an
        /// untyped object.
        /// </summary>
        [WebMethod]
        public object GetBaseData(int typeid, string type) => this.PublicAppService.GetBaseData(typeid, type);


        /// <summary>
        /// 默认加载获取单据产品单位信息含有基本单位所需的信息(&&从PID表换成用传入的itemID直接取itemUnits)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The unit lookup is always made with this page's bill type, whatever bill type the
            // caller is working with.
            return this.PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }

        /// <summary>
        /// 获取商品选择之后的商品详细信息(表体上下左右的自定义和商品类型叶子结点必须传itemID从ptype表查询，
        /// 勿轻易换*避免报错动其他的输入框(可通过ptype.isitem==0判断有没有itemID))   
        /// 是否传入muid默认为空
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // The chosen product's search input goes to the shared service unchanged, and every
            // matching detail row comes back as a list.
            return this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 判断市场档案是否有促销商品
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData() => this.PublicAppService.GetExistPromotionData();

        ///
        /// 新的表身主体录入
        ///
        /// <summary>
        /// 商品多展开调整
        /// 单据主体录入获取详细信息[ptypestock,Account, Discount, ptypecargostock, ptypeptype], [ptype, Cargo, ptypestock, Account,Units 返回多组商品用于界面展示,拼音集合 ,含有发送的分页参数 ,需要多展开的商品集合]
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The bill header is sent along with the list of entered rows, so the service can use
            // the same header values for every row it resolves.
            return this.PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取组合商品的信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public List<CombinationDetailDto> QueryCombinationPtypeInfo(int pid)

        {
            // Returns the component lines of the combination product identified by pid, straight
            // from the shared service.
            return this.PublicAppService.QueryCombinationPtypeInfo(pid);
        }

        /// <summary>
        /// 获取商品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam) => this.PublicAppService.GetPtypePrice(queryParam);

        /// <summary>
        /// 获取商品自定义价格销售价
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param) => this.PublicAppService.GetRowPriceFormPriceRule(param);

        /// <summary>
        /// 通过muID获取单位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            // The unit is identified by product and unit id together; no bill type is passed,
            // unlike GetPtypeUnitInfo.
            return this.PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 选择框根据编码查找商品
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // The typed code goes to the service as entered, and every matching product is
            // returned.
            return this.PublicAppService.GetPTypeCode(inputCode);
        }

        #endregion

        #region 单据保存
        /// <summary>
        /// 保存订单数据
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        [MethodAuthority(CombinationOrderBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(CombinationOrderBillInput combinationOrderBillBill)
        {
            // Only ValidationException is caught here; any other exception raised by the save
            // passes to the caller.
            try
            {
                // The attributes above require the SaveDraft authority, which the limit validator
                // resolves, and log the call as a modify operation.
                return this.CombinationOrderBillAppService.Save(combinationOrderBillBill);
            }
            catch (ValidationException ex)
            {
                // Errors from every failed object are flattened into one list and converted to a
                // result, so the page receives all validation messages at once instead of an
                // exception. For example, two objects with one and two errors give a three-entry
                // list.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public CombinationOrderBillOutput LoadBill(long billnumberId)
        {
            // This is the page-facing overload; the output's ModifyAuditBill is left as the
            // service returned it.
            return this.CombinationOrderBillAppService.LoadBill(billnumberId);
        }



        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <returns></returns>
        public CombinationOrderBillOutput LoadBill(long billnumberId, bool modifyauditbill = false)
        {
            // With one argument, C# picks LoadBill(long) over this overload because that one needs
            // no default filled in, so this call reaches the service and does not recurse.
            var output = this.LoadBill(billnumberId);
            // The flag is set on the loaded output after loading, so the page sees whether it was
            // opened to modify an audited bill.
            output.ModifyAuditBill = modifyauditbill;
            return output;
        }
        #endregion
        #region 更多-中止-解除中止
        /// <summary>
        /// 更多-中止-解除中止
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CombinationOrderBillPagePowerItem.Stop)]
        public string StopDetails(long BillNumberID, int ID, String Reason)
        {
            // A new database context is created for each call and disposed by the using block,
            // including when the procedure throws.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                // The procedure receives the bill number, the detail row ID, this page's bill type
                // and the reason text.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                param.Add("@ID", ID);
                param.Add("@BillType", BillTypes);
                param.Add("@Reason", Reason);

                try
                {
                    String msg = string.Empty;
                    // The procedure's return value selects the message: 1, 2, 3, 6 and 7 each give
                    // fixed text, and any other value, 0 included, leaves msg empty.
                    result = dbContext.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", param);
                    switch (result)
                    {
                        case 1:
                            msg = "已是中止订单，不用再中止！";
                            break;
                        case 2:
                            msg = "已完成订单！";
                            break;
                        case 3:
                            msg = "已中止明细！";
                            break;
                        case 6:
                            msg = "到货，明细已完成！";
                            break;
                        case 7:
                            msg = "订单已完成，不用再中止！";
                            break;
                        default:
                            break;
                    }
                    return msg;
                }
                catch (Exception ex)
                {
                    // Database errors are not rethrown; the exception text is returned in the same
                    // string the page reads for procedure messages.
                    return ex.Message;
                }
            }
        }
        #endregion
        #region 商品折扣率

        /// <summary>
        /// Returns the discount rate for product PID sold to unit DealBID, taken from the shared
        /// service.
        /// </summary>
        [WebMethod]
        //商品折扣率
        public decimal GetBrandSaleDiscount(int PID, int DealBID) => this.PublicAppService.GetBrandSaleDiscount(PID, DealBID);

        /// <summary>
        /// Returns the price tracking setting of unit BID as an int, unchanged from the service.
        /// </summary>
        [WebMethod]
        //是否价格跟踪
        public int GetPriceTrackEnable(int BID) => this.PublicAppService.GetPriceTrackEnable(BID);

        /// <summary>
        /// 会员价
        /// </summary>
        /// <param name="BillDate"></param>
        /// <param name="SID"></param>
        /// <param name="BID"></param>
        /// <param name="DealBID"></param>
        /// <param name="VIPID"></param>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="UID"></param>
        /// <param name="EID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            // All nine values go to the service in the order received; BillDate stays a string at
            // this layer.
            return this.PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);
        }

        #endregion

        #region 更多-中止-解除中止
        /// <summary>
        /// 更多-中止-解除中止
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(CombinationOrderBillPagePowerItem.Stop)]
        public string FreeStopBillDetails(long BillNumberID, int ID)
        {
            // Follows the same pattern as StopDetails, but without a reason and with the release
            // procedure; the same Stop authority guards both methods.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int result = 0;
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                param.Add("@ID", ID);
                param.Add("@BillType", BillTypes);

                try
                {
                    String msg = string.Empty;
                    // Codes 1 to 3 explain why the detail cannot be released, and any other return
                    // value gives an empty message.
                    result = dbContext.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", param);
                    switch (result)
                    {
                        case 1:
                            msg = "非已中止的明细，无法解除中止！";
                            break;
                        case 2:
                            msg = "订单数量大于请购单数量，无法解除中止！";
                            break;
                        case 3:
                            msg = "定金金额大于总金额，无法解除中止！";
                            break;
                        default:
                            break;
                    }
                    return msg;
                }
                catch (Exception ex)
                {
                    // As in StopDetails, an exception becomes the returned message text instead of
                    // propagating.
                    return ex.Message;
                }
            }
        }
        #endregion
        /// <summary>
        /// 回看多科目
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Returns the multi-account lines stored for a saved bill, passed through from the
            // shared service.
            return this.PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 表格可见性配置
        /// 可选性同时使用自定义的逻辑进行更改
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // The collection starts empty, so a column with no matching setting gets no entry from
            // this method.
            var result = new FxGridColumnsConfigCollection();

            // Each returned row holds a column name in its first cell and a visibility code in its
            // second.
            var data = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var ifUseVirtualStock = UserConfigSetting.PtypeVirtualStock;
            // Only these 28 grid columns can be changed by the per-employee setting; names are
            // matched exactly, including case.
            List<string> ConfigControl = new List<string>("munit,mqty,nmprice,unit,qty,nprice,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,reachqty,remarks,accountqty,factqty,virtualstockqty,locknumber,conversionrelationship"
                .Split(',')).ToList();
            if (data != null)
            {
                for (var i = 0; i < data.Rows.Count; i++)
                {
                    var col = data.Rows[i][0].ToString();
                    var visible = data.Rows[i][1].ToString();
                    // Empty visibility cells are skipped, and a non-empty, non-numeric cell makes
                    // Convert.ToInt32 throw a FormatException.
                    if (!string.IsNullOrEmpty(visible))
                    {
                        var isvisible = Convert.ToInt32(visible);
                        if (ConfigControl.Contains(col))
                        {
                            // Code 1 makes the column editable in both statuses, code 2 makes it
                            // read-only in the first and editable in the second, and any other
                            // code, such as 0, adds nothing. For example, row (qty, 2) gives qty
                            // ReadOnly/Editable, and row (abc, 1) is ignored because abc is not in
                            // the list.
                            if (isvisible == 1)
                            {
                                result.Add(col, DatafieldStatus.Editable, DatafieldStatus.Editable);
                            }
                            else if (isvisible == 2)
                            {
                                result.Add(col, DatafieldStatus.ReadOnly, DatafieldStatus.Editable);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no per-employee data, the virtual stock column is hidden only when the user
                // setting is off. When the data exists, this user setting is not applied here.
                if (!ifUseVirtualStock)
                {
                    result.AddVisible("virtualstockqty", false);
                }
            }
            return result;
        }
    }
}
