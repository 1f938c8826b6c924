/*
 * Serves the sales invoice bill page: it prepares the page state for a new or existing bill, and
 * it exposes web methods the client calls to save, audit, reverse-audit, load, delete and look up
 * bill data. The bill-specific work goes to an IInvoiceBillAppService that the constructor binds
 * to the sales invoice bill type. Shared lookups go to an IPublicAppService. Every call that
 * reaches either service carries the fixed BillTypes value, so this controller acts only on sales
 * invoices. Access is checked first by SaleInvoiceBillLimitValidator, using the power item named
 * on the class or on each method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Arap.InvoiceBill;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CoreModules.UI.Sale;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.UI.Arap.SaleInvoiceBill
{
    [NeedLogin]
    [AuthorityProvider(typeof(SaleInvoiceBillLimitValidator), SaleInvoiceBillPagePowerItem.SeePage)]
    public class SaleInvoiceBill : BillBaseController<SaleInvoiceBillPageParams>, IBillPages
    {
        /// <summary>
        /// Bind can be called inside the constructor because BillTypes is a constant getter and
        /// needs no other initialized state.
        /// </summary>
        public SaleInvoiceBill()
        {
            SaleInvoiceBillAppService = Resolve<IInvoiceBillAppService>();
            SaleInvoiceBillAppService.Bind(this.BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }
        /// <summary>
        /// Maps each page config ID to the ID actually used. Entries whose local name, after
        /// trimming and ignoring case, is "grid" or "fxgrid" get one fixed ID, and all others map
        /// to themselves. An empty list gives an empty dictionary, and a repeated ConfigID keeps
        /// the value from its last entry.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            var dir = new Dictionary<string, string>();
            pageConfigID.ToList().ForEach(action =>
            {
                if (Array.IndexOf(new string[] { "grid", "fxgrid" }, action.LocalName.Trim().ToLower()) >= 0)
                    dir[action.ConfigID] = "540070101";
                else
                    dir[action.ConfigID] = action.ConfigID;
            });
            return dir;
        }

        public BillType BillTypes
        {
            get
            {
                return BillType.INVOICE_SALE_VCHTYPE;
            }
        }

        public IInvoiceBillAppService SaleInvoiceBillAppService { get; private set; }

        public IPublicAppService PublicAppService { get; private set; }
        /// <summary>
        /// 页面初始化 
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first, so pageParams and the settings read below are
            // ready before the branch on BillNumberId.
            base.Initialize();
            var _visible = true;
            var _IsNoLoadbill = false;
            this.Context["visible"] = _visible;
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            // A missing pageParams or a BillNumberId of zero or less both open a blank bill, and
            // only a positive ID loads a stored one. For example, BillNumberId 57 calls
            // LoadBill(57) and sets the flag, so "isNoLoadbill" becomes false.
            if (this.pageParams == null)
            {// 新单
                this.Context["Bill"] = NewBill();
            }
            else
            {
                if (this.pageParams.BillNumberId > 0)
                {// 旧单
                    var _billnumberId = this.pageParams.BillNumberId;
                    var _header = LoadBill(_billnumberId);
                    this.Context["Bill"] = _header;
                    _IsNoLoadbill = true;
                }
                else
                {// 新单
                    this.Context["Bill"] = NewBill();
                }
            }

            this.Context["GridReadOnly"] = false;
            this.Context["RedWordColor"] = string.Empty;
            this.Context["RedWord"] = string.Empty;
            this.Context["IsPass"] = false;
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && (!UserInfoSetting.IsAdmin);
            this.Context["Currencies"] = PublicAppService.GetAccountCurrency();
            this.Context["ShowBillIsCustom"] = true;
            this.Context["Costing"] = UserConfigSetting.Costing;
            // Gridtype 4 turns on both discount and tax columns, 2 only discount and 1 only tax.
            // The two foreign-currency variants below also need IsForeignCurrency to be set.
            this.Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            this.Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            this.Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            this.Context["isNoLoadbill"] = !_IsNoLoadbill;
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            this.Context["configId"] = 182;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            this.Context["ShowGridComment"] = true;
            this.Context["ShowPrintOrder"] = true;
            this.Context["CloseVisible"] = false;
            Context["InvoiceModes"] = PublicAppService.GetInvoiceMode();
        }

        /// <summary>
        /// 新单（公共调用）
        /// </summary>
        /// <returns></returns>
        public BillHeader NewBill(BillHeader refreshparams = null)
        {
            var dto = PublicAppService.NewBill(this.BillTypes, refreshparams);
            var mode = refreshparams == null ? PublicAppService.GetInvoiceMode().FirstOrDefault() : PublicAppService.GetInvoiceMode().Find(invoiceMode => invoiceMode.InvoiceMode == refreshparams.InvoiceMode);
            dto.Tax = refreshparams == null ? mode.Tax : refreshparams.Tax;
            return new BillHeader()
            {
                ARAPACID = dto.ARAPACID,
                ARAPACIDName = dto.ARAPACIDName,
                BasisType = dto.BasisType,
                BillCode = dto.BillCode,
                BillDate = dto.BillDate,
                BillNumberId = dto.BillNumberId,
                BillType = dto.BillType,
                BuyPrice = dto.BuyPrice,
                ChargeOffType = dto.ChargeOffType,
                CheckIndex = dto.CheckIndex,
                CID = dto.CID,
                DefaultQty = dto.DefaultQty,
                DFullName = dto.DFullName,
                DID = dto.DID,
                BID = dto.BID,
                BFullName = dto.BFullName,
                Discount = dto.Discount,
                EFullName = dto.EFullName,
                EID = dto.EID,
                GridType = dto.GridType,
                KFullName = dto.KFullName,
                KID = dto.KID,
                Maker = dto.Maker,
                MakerName = dto.MakerName,
                PrePriceNum = dto.PrePriceNum,
                PriceTrack = dto.PriceTrack,
                PriceType = dto.PriceType,
                Rate = dto.Rate,
                ReachDate = dto.ReachDate,
                SFullName = dto.SFullName,
                ShareMode = dto.ShareMode,
                SID = dto.SID,
                StockQtyEndDate = dto.StockQtyEndDate,
                SysRow = dto.SysRow,
                Tax = dto.Tax,
                MakeOutMode = dto.MakeOutMode,
                InvoiceMode = refreshparams == null ? 1 : refreshparams.InvoiceMode,
            };
        }
        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleInvoiceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(Bill_InvoiceIndexInput saleBill)
        {
            // Only a bill with a positive BillNumberID is treated as an edit, so only it gets the
            // current user stamped as reviser. SetBillPhysicalMemory runs only after Save returns.
            // A ValidationException skips it, and its errors from all validated objects are
            // flattened into one result list for the client.
            try
            {
                //修改单据
                if (saleBill.BillNumberID > 0)
                {
                    saleBill.Reviser = SessionManager.EID;
                }
                var _result = SaleInvoiceBillAppService.Save(saleBill);
                PublicAppService.SetBillPhysicalMemory(saleBill);
                return _result;
            }
            catch (ValidationException valid)
            { return valid.Objects.SelectMany(i => i.Errors).ToList().AsResult(); }
        }

        /// <summary>
        /// 保存并审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleInvoiceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Audit(Bill_InvoiceIndexInput input)
        {
            // Uses the same save path as Save, but first marks the bill as audited by the current
            // user at the current time, so one call both stores and approves it. The authority
            // check uses SaveDraft, which the validator resolves to the modify or the create right
            // depending on the bill number.
            try
            {
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.CheckTime = DateTime.Now;
                //修改单据
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var _result = SaleInvoiceBillAppService.Save(input);
                PublicAppService.SetBillPhysicalMemory(input);
                return _result;
            }
            catch (ValidationException valid)
            {
                return valid.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleInvoiceBillPagePowerItem.Modify)]
        public ResultOutput ReverseAudit(InvoiceReverseAuditBill input)
        {
            // Clears the audit flag, the auditor and the check time, then calls the service. The
            // reloaded bill is placed in ResultData, so the client gets the state the bill has
            // after the reversal.
            input.BillType = BillTypes.ToInt();
            input.IfAudit = 0;
            input.Auditor = 0;
            input.CheckTime = null;

            //修改单据
            if (input.BillNumberID > 0)
            {
                input.Reviser = SessionManager.EID;
            }

            var _result = SaleInvoiceBillAppService.ReverseAudit(input);
            _result.ResultData = LoadBill(input.BillNumberID);
            return _result;
        }
        /// <summary>
        /// 获取单据加载URL
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        /// <summary>
        /// 获取单据辅助数据
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        [WebMethod]
        public InvoiceBillOutput LoadBill(long billnumberId)
        {
            // The bill type is passed along with the ID, so the service loads the record as a
            // sales invoice.
            return SaleInvoiceBillAppService.LoadBill(billnumberId, (int)this.BillTypes);
        }

        /// <summary>
        /// 获得单据自定义项
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        [WebMethod]
        public InvoiceUserDefineOutput GetUserDefine(InvoiceUserDefineOutput result)
        {
            // The result of the service call is ignored, and the same instance passed in is
            // returned to the client.
            SaleInvoiceBillAppService.GetUserDefine(result);
            return result;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="billList"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleInvoiceBillPagePowerItem.Delete)]
        public IList<ResultOutput> Delete(IList<InvoiceAuditBill> billList)
        {
            // Passes the whole list to the service in one batch call and returns its result list
            // unchanged.
            return SaleInvoiceBillAppService.BatchDelete(billList);
        }
        /// <summary>
        /// 保存后刷新界面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeader RefreshUIAfterSave(BillHeader refreshparams)
        {
            // Passes the saved header to NewBill, so its invoice mode and tax carry over to the
            // next blank bill.
            return NewBill(refreshparams);
        }
        /// <summary>
        /// 打印提醒
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to stock type 0 and any other value maps to 1. For example,
            // draft 0 and draft 2 both ask about stock type 1.
            int _StockType = 0;
            if (draft == 1)
            {
                _StockType = 0;
            }
            else
            {
                _StockType = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, _StockType);
        }

        #region dto转dto并返回...

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            return PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid);
        }

        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag is written onto the shared PublicAppService before NewBill runs, so
            // it affects that call. It stays on the service instance for later calls, and it is
            // false when the key is absent.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return NewBill();
        }



        /// <summary>
        /// 上下张单据查看
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Keys missing from param fall back to billNumberID -1, falg 1 and IsIni false before
            // the query is passed to the public service.
            var billNumberId = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberId, falg, isIni);
        }


        #endregion

    }

    /// <summary>
    /// Extends the shared bill header DTO with the invoice mode, so NewBill can return it to the
    /// client together with the standard header fields.
    /// </summary>
    public class BillHeader : BillHeaderDto
    {
        public int InvoiceMode { get; set; }
    }
}
