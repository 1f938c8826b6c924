/*
 * Serves the purchase-invoice bill page. The constructor resolves an invoice service bound to the
 * purchase-invoice bill type, and a shared public service. Initialize puts either a new header or
 * a loaded bill into Context, along with page flags taken from user and limit settings. Save and
 * Audit share one path: stamp the reviser, save through the service's save-provider interface,
 * then call SetBillPhysicalMemory, and return validation errors as a result instead of throwing.
 * Most other web methods pass straight through to PublicAppService. ReverseAudit reloads the bill
 * after the service call.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill;
using TelriDor.Web.CoreModules.Application.Entitys;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill
{
    /// <summary>
    /// The page needs a logged-in user. The SeePage power is checked by
    /// BuyInvoiceBillLimitValidator before the page opens.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BuyInvoiceBillLimitValidator), BuyInvoiceBillPagePowerItem.SeePage)]
    public class BuyInvoiceBill : BillBaseController<BuyInvoiceBillPageParams>, IBillPages
    {
        /// <summary>
        /// 当前窗体的单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Always the purchase-invoice type. It is used for binding, LoadBill, ReverseAudit,
            // unit lookups and previous/next navigation, so every call works only on this bill
            // type.
            get
            { return BillType.INVOICE_BUY_VCHTYPE; }
        }


        /// <summary>
        /// Set once in the constructor. Every method that uses it depends on the Bind call made
        /// there.
        /// </summary>
        public IInvoiceBillAppService BuyInvoiceBillAppService { get; }

        /// <summary>
        /// 公共业务接口实体
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        private BillType billType { get; }

        public BuyInvoiceBill()
        {
            // Bind must run right after Resolve and before any other call, because later calls
            // such as LoadBill and Save go through this bound instance.
            BuyInvoiceBillAppService = Resolve<IInvoiceBillAppService>();

            //绑定单据类型
            BuyInvoiceBillAppService.Bind(BillTypes);
            //加载公共接口
            PublicAppService = Resolve<IPublicAppService>();

        }


        /// <summary>
        /// 界面初始化获取界面配置时使用不同的configuration的id
        /// </summary>
        /// <returns></returns>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            // Builds a map from each requested config ID to the ID the page should load.
            IDictionary<string, string> dir = new Dictionary<string, string>();
            pageConfigID.ToList().ForEach(action =>
            {
                // LocalName is trimmed and lower-cased first, so " Grid " and "FXGRID" both match
                // and are sent to the fixed grid ID. All other entries map to themselves, and when
                // a ConfigID repeats, the later entry overwrites the earlier one.
                if (Array.IndexOf(new string[] { "grid", "fxgrid" }, action.LocalName.Trim().ToLower()) >= 0)
                    dir[action.ConfigID] = "5400704";
                else
                {
                    dir[action.ConfigID] = action.ConfigID;
                }
            });
            return dir;
        }
        public override void Initialize()
        {
            base.Initialize();

            // Stays false unless an existing bill is loaded below. It is then exposed inverted as
            // isNoLoadbill.
            bool isLoadBill = false;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;//为了控制界面字体颜色的
            // With no page parameters the page opens on a new blank header.
            if (pageParams == null)
            {
                //初始化一个单据
                Context["Bill"] = NewBill();
            }
            else
            {
                //加载单据数据
                if (pageParams.BillNumberId > 0)
                {
                    // Any ID above zero loads that bill from the service. Zero and negative IDs
                    // fall to the else branch and get a new header.
                    long billNumberId = pageParams.BillNumberId;
                    InvoiceBillOutput bill = LoadBill(billNumberId);
                    Context["Bill"] = bill;
                    isLoadBill = true;
                }
                else //如果密码错误，BillNumberId是-1，那返回初始化单据（密码企业、个人可以保存发票页面的发票方式和分录数据）
                {
                    Context["Bill"] = NewBill();
                }
            }
            Context["GridReadOnly"] = false; //所有专票单据界面的表格需要全部可编辑
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && (!UserInfoSetting.IsAdmin));
            Context["Currencies"] = PublicAppService.GetAccountCurrency();//获取红蓝字下拉框绑定的数据（外币时才会显示）
            Context["InvoiceModes"] = PublicAppService.GetInvoiceMode();//InvoiceModeDto 获取发票方式
            Context["ShowBillIsCustom"] = true;//是否显示客户端名称
            Context["Costing"] = UserConfigSetting.Costing;
            // HasCTax needs foreign currency and Gridtype 1 or 4, and HasCDiscount needs foreign
            // currency and Gridtype 2 or 4. So Gridtype 4 turns on both flags, while 3 turns on
            // neither.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["isNoLoadbill"] = !isLoadBill;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            Context["configId"] = 181;//公共配置ID
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["ShowPrintOrder"] = true;
            Context["CloseVisible"] = false;
        }

        /// <summary>
        /// 新建一个发票主表对象
        /// </summary>
        /// <returns></returns>
        public BillHeader NewBill(BillHeader refreshparams = null)
        {
            //调用公共方法获取主表信息
            var bus = PublicAppService.NewBill(BillType.INVOICE_BUY_VCHTYPE, refreshparams);

            //获取发票方式
            InvoiceModeDto mode = null;
            // A new bill takes the first invoice mode. Its Tax is read on the next step, so
            // GetInvoiceMode must return at least one entry.
            if (refreshparams == null)
            {
                mode = PublicAppService.GetInvoiceMode().FirstOrDefault();
            }
            else
            {
                // On refresh the mode matching the caller's InvoiceMode is looked up. Tax below
                // still comes from refreshparams, so this result does not affect the header.
                mode = PublicAppService.GetInvoiceMode().Find(m => m.InvoiceMode == refreshparams.InvoiceMode);
            }
            // Tax is written onto bus before the copy below, so the copied header carries it. A
            // new bill gets the mode's Tax, and a refresh keeps the caller's Tax.
            bus.Tax = refreshparams == null ? mode.Tax : refreshparams.Tax;

            // Copies the service header field by field into a BillHeader so that MakeOutMode and
            // InvoiceMode travel with it. InvoiceMode is 1 for a new bill, or the caller's value
            // on refresh. A field left out of this list is lost.
            var billhead = new BillHeader
            {
                ARAPACID = bus.ARAPACID,
                ARAPACIDName = bus.ARAPACIDName,
                BasisType = bus.BasisType,
                BillCode = bus.BillCode,
                BillDate = bus.BillDate,
                BillNumberId = bus.BillNumberId,
                BillType = bus.BillType,
                BuyPrice = bus.BuyPrice,
                ChargeOffType = bus.ChargeOffType,
                CheckIndex = bus.CheckIndex,
                CID = bus.CID,
                DefaultQty = bus.DefaultQty,
                DFullName = bus.DFullName,
                DID = bus.DID,
                BID = bus.BID,
                BFullName = bus.BFullName,
                Discount = bus.Discount,
                EFullName = bus.EFullName,
                EID = bus.EID,
                GridType = bus.GridType,
                KFullName = bus.KFullName,
                KID = bus.KID,
                Maker = bus.Maker,
                MakerName = bus.MakerName,
                PrePriceNum = bus.PrePriceNum,
                PriceTrack = bus.PriceTrack,
                PriceType = bus.PriceType,
                Rate = bus.Rate,
                ReachDate = bus.ReachDate,
                SFullName = bus.SFullName,
                ShareMode = bus.ShareMode,
                SID = bus.SID,
                StockQtyEndDate = bus.StockQtyEndDate,
                SysRow = bus.SysRow,
                Tax = bus.Tax,
                MakeOutMode = bus.MakeOutMode,
                InvoiceMode = refreshparams == null ? 1 : refreshparams.InvoiceMode
            };


            return billhead;
        }

        #region WebMethod

        #region 保存
        /// <summary>
        /// 发票的保存（目前密码企业、个人使用）
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod()]
        [MethodAuthority(BuyInvoiceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(Bill_InvoiceIndexInput buyBill)
        {
            try
            {
                // Only existing bills, with an ID above zero, get the current user as reviser. New
                // bills leave Reviser as sent.
                if (buyBill.BillNumberID > 0)
                {
                    buyBill.Reviser = SessionManager.EID;//修改的人，肯定是当前用户
                }

                // The bound invoice service is used through its save-provider interface. A
                // ValidationException from it is caught below.
                var result = ((ISaveBillCoreAppProvider<Bill_InvoiceIndexInput>)BuyInvoiceBillAppService).Save(buyBill);
                // Runs only after Save returns without throwing, so a failed validation never
                // reaches it.
                PublicAppService.SetBillPhysicalMemory(buyBill);
                return result;
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failing object into one list and returns it as the
                // result. Exceptions of any other type still propagate.
                var result = ex.Objects
                    .SelectMany(i => i.Errors)
                    .ToList().AsResult();
                return result;
            }
        }
        #endregion
        #region 审核

        /// <summary>
        /// 审核
        /// </summary>
        [WebMethod()]
        [BillOperationLog(BillOperationType.Auditing)]
        public BillResultOutput Audit(Bill_InvoiceIndexInput input)
        {
            try
            {
                // Auditing reuses the save path with the audit fields filled in. CheckTime is the
                // server's local time.
                input.IfAudit = 1;//请求参数固定为1 (1 审核  0反审核)
                input.Auditor = SessionManager.EID;//审核人EID
                input.CheckTime = DateTime.Now;//审核时间
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;//修改的人，肯定是当前用户
                }
                // Same save call as Save, so validation failures come back through the catch
                // below.
                var result = ((ISaveBillCoreAppProvider<Bill_InvoiceIndexInput>)BuyInvoiceBillAppService).Save(input);
                PublicAppService.SetBillPhysicalMemory(input);
                return result;
            }
            catch (ValidationException ex)
            {
                var result = ex.Objects
                    .SelectMany(i => i.Errors)
                    .ToList().AsResult();
                return result;
            }
        }
        #endregion

        #region 反审核

        /// <summary>
        /// 反审核
        /// </summary>
        [WebMethod()]
        public ResultOutput ReverseAudit(InvoiceReverseAuditBill input)
        {
            // The bill type is forced to this page's type whatever the client sent. Auditor and
            // CheckTime are cleared to undo the audit stamp.
            input.BillType = BillTypes.ToInt();

            input.IfAudit = 0;//请求参数固定为0 (1 审核  0反审核)
            input.Auditor = 0;//审核人EID
            input.CheckTime = null;//审核时间 ;
            if (input.BillNumberID > 0)
            {
                input.Reviser = SessionManager.EID;//修改的人，肯定是当前用户
            }
            // No ValidationException handler here, unlike Save and Audit, so errors from the
            // service propagate to the caller.
            var result = BuyInvoiceBillAppService.ReverseAudit(input);
            // Reloads the bill after the reverse audit, replacing ResultData, so the client
            // receives the bill's current state.
            result.ResultData = LoadBill(input.BillNumberID);
            return result;
        }


        #endregion

        #region 获取单据使用的url
        /// <summary>
        /// 获取打印使用的url
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns the URL set the shared selector utilities give for the requested bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion

        #region 取单据常用信息
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 加载单据

        /// <summary>
        /// 加载单据数据
        /// </summary>
        [WebMethod()]
        public InvoiceBillOutput LoadBill(long billnumberId)
        {
            // Passes this page's bill type as an int together with the ID. LoadBill is also called
            // from Initialize and ReverseAudit.
            var result = BuyInvoiceBillAppService.LoadBill(billnumberId, (int)BillTypes);

            return result;
        }
        #endregion

        #region 调阅时使用收款单显示自定义项信息
        /// <summary>
        /// 加载自定义项
        /// </summary>
        [WebMethod()]
        public InvoiceUserDefineOutput GetUserDefine(InvoiceUserDefineOutput result)
        {
            // The service fills the passed object in place, and that same instance is returned.
            BuyInvoiceBillAppService.GetUserDefine(result);
            return result;
        }
        #endregion
        #region 删除
        /// <summary>
        /// 删除单据的方法
        /// </summary>
        [WebMethod()]
        public IList<ResultOutput> Delete(IList<InvoiceAuditBill> billList)
        {
            // Hands the whole list to the service and returns the service's list of results.
            return BuyInvoiceBillAppService.BatchDelete(billList);
        }
        #endregion

        #region 保存成功后重新跑主表信息
        /// <summary>
        /// 保存成功后重新跑主表信息
        /// </summary>
        [WebMethod()]
        public BillHeader RefreshUIAfterSave(BillHeader refreshparams)
        {
            // Rebuilds a header that keeps the caller's InvoiceMode and Tax and takes all other
            // fields fresh from the public service.
            var buyInvoicebill = NewBill(refreshparams);
            return buyInvoicebill;
        }
        #endregion

        #region 发票打印提示
        [WebMethod()]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to ifcheck 0, and any other value maps to 1. For example,
            // draft=0 sends ifcheck=1.
            int ifcheck = 0;
            if (draft == 1)
            {
                ifcheck = 0;
            }
            else
            {
                ifcheck = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, ifcheck);
        }
        #endregion 

        #region 单据录入取对应组的供应商结算账户
        /// <summary>
        /// 单据录入取对应组的供应商结算账户
        /// </summary>
        /// <param name="sid">供应商id</param>
        /// <returns></returns>
        [WebMethod()]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        #endregion

        #region 单据录入取对应组的供应商以前欠款合计
        /// <summary>
        /// 取单据录入用的供应商以前欠款合计
        /// </summary>
        /// <param name="cid">客户ID</param>
        /// <param name="billType">billType</param>
        /// <returns>以前欠款合计</returns>
        [WebMethod()]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        #endregion

        #region 批量插入获取单据号
        /// <summary>
        /// 获取单据号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        #endregion

        #region 取单据录入的相关信息

        #region 取单据录入的往来单位的经手人情况
        /// <summary>
        /// 取业务往来的员工资料
        /// </summary>
        /// <param name="bid">乙方</param>
        /// <param name="eid">经手人</param>
        /// <returns>员工资料</returns>
        [WebMethod()]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        #endregion

        #region 取往来单位的往来情况
        /// <summary>
        /// 取往来单位的往来情况
        /// </summary>
        /// <param name="bid">往来单位ID</param>
        /// <returns>往来单位的各种信息</returns>
        [WebMethod()]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }
        #endregion

        #region 单据录入获取经手人资料

        /// <summary>
        /// 取业务往来的员工资料
        /// </summary>
        /// <param name="eid">经手人</param>
        /// <returns>员工资料</returns>
        [WebMethod()]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        #endregion

        #region 获取单据表头自定义信息

        /// <summary>
        /// 获取单据表头自定义信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        #endregion

        /// <summary>
        /// 获取基础字典数据
        /// </summary>
        /// <param name="typeid">字典类型：0，币种；2，仓库；3，部门；4，发票类型</param>
        /// <returns>返回字典数据列表</returns>
        [WebMethod()]
        public object GetBaseData(int typeid, string type)
        {

            return PublicAppService.GetBaseData(typeid, type);
        }


        /// <summary>
        /// 取商品的辅助单位
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <returns>辅助单位的信息</returns>
        [WebMethod()]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }

        /// <summary>
        /// 选中式模糊查询时批量取商品信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 录入保存前判断是否有促销单促销数据
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        #region 根据查询条件获取商品编号
        /// <summary>
        /// 根据查询条件获取商品编号
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        #endregion

        #region 根据商品、仓库信息获取库位信息

        /// <summary>
        /// 根据商品、仓库信息获取库位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
        {
            // Passes NOT_VCHTYPE rather than this page's bill type for the storage-location
            // lookup.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, BillType.NOT_VCHTYPE);
        }
        #endregion

        #region 根据商品查价格

        /// <summary>
        /// 根据商品查价格
        /// </summary>
        /// <returns></returns>
        [WebMethod()]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        #endregion

        #region 获取所有需要回带到分录中去的信息
        /// <summary>
        /// 多商品选择后回带物理集合
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod()]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        #endregion

        /// <summary>
        /// 获取单个发票主表信息
        /// </summary>
        [WebMethod()]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets _IsIni on the shared public service before building the header, defaulting to
            // false when the key is missing. The value stays on that service instance for later
            // calls.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);


            return NewBill();
        }


        /// <summary>
        /// 上一张下一张的功能
        /// </summary>
        /// <returns>返回转换为DataTable对象的数据。</returns>
        [WebMethod()]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false before the public
            // service is queried for this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService
                .GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
        #endregion
        #endregion
    }
}
