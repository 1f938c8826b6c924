/*
 * Serves the page for one bill type, BUY_REJECTBILL_VCHTYPE. Initialize picks the bill the page
 * opens with and fills Context with display and permission flags, and each web method hands the
 * browser's call to the bill app service or the shared public service. The constructor binds the
 * bill app service to the bill type before any method can use it. Initialize opens a blank new
 * bill, loads a saved one, or builds one from quality check lines, depending on the page
 * parameters. Save stamps the reviser, saves, records the bill in physical memory, and turns
 * validation failures into an error result rather than an exception.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCRejectBill
{
    /// <summary>
    /// 采购退货通知单页面参数
    /// </summary>
    public class BuyQCRejectBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否采购退货通知单生成
        /// </summary>
        public bool IsQCGenBill { get; set; }
        /// <summary>
        /// 来自单据ID
        /// </summary>
        public long FromBillnumberId { get; set; }
        /// <summary>
        /// 转单的ID
        /// </summary>
        public List<int> FromIds { get; set; }

        /// <summary>
        /// 从订单上传来的值 用于报关核销
        /// </summary>
        public List<long> FromOrderBillnumberIds { get; set; }

    }

    /// <summary>
    /// 采购退货通知单
    /// </summary>
    public class BuyQCRejectBill : BillBaseController<BuyQCRejectBillPageParams>, IBillPages
    {
        /// <summary>
        /// This fixed type is the one bound to the app service and used for new bills, loading, and
        /// previous or next navigation.
        /// </summary>
        public BillType BillTypes { get { return BillType.BUY_REJECTBILL_VCHTYPE; } }
        public IBuyQCRejectBillAppService BuyQCRejectBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        BillType billType { get; }
        public BuyQCRejectBill()
        {
            // Bind runs in the constructor before any web method, so every later call on this
            // service works on the return notice bill type.
            BuyQCRejectBillAppService = this.Resolve<IBuyQCRejectBillAppService>();
            BuyQCRejectBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // This flag defaults to false. Only the quality-check generation path below replaces
            // it with the user's recalculation setting.
            this.Context["FirstRefreshFormula"] = false;

            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else
            {
                // A saved bill is loaded only when the id is positive and ModifyAuditBill is 0.
                // For example, BillNumberId 15 with ModifyAuditBill 1 and IsQCGenBill false skips
                // loading and opens a blank new bill instead.
                if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
                {
                    long billNumberId = pageParams.BillNumberId;
                    // If the bill is missing, LoadBill throws its generic message, so Initialize
                    // fails and no Bill is put in Context.
                    var output = LoadBill(billNumberId);

                    this.Context["Bill"] = output;
                }
                else
                {
                    if (pageParams.IsQCGenBill)
                    {
                        // Formulas are recalculated on the first display only for bills built from
                        // quality check lines.
                        this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;

                        // The derived bill always treats its source as a quality check bill (BUY_QCBILL_VCHTYPE),
                        // whatever page sent the ids. FromIds and FromOrderBillnumberIds are
                        // passed on as given, including null.
                        this.Context["Bill"] = BuyQCRejectBillAppService.QCGenBuyQCRejectBill(new LoadBuyQCBillInputDto
                        {
                            BillNumberId = pageParams.FromBillnumberId,
                            Ids = pageParams.FromIds,
                            FromOrderBillnumberIds = pageParams.FromOrderBillnumberIds,
                            FromBillType = BillType.BUY_QCBILL_VCHTYPE.ToInt()
                        });
                    }
                    else
                    {
                        // This passes the same enum value as BillTypes, so the result matches the
                        // null-params branch.
                        Context["Bill"] = PublicAppService.NewBill(BillType.BUY_REJECTBILL_VCHTYPE);
                    }
                }
            }

            // Only IsShow equal to 1 selects MyFlexBlock with isshow false. Any other value, or no
            // page parameters at all, selects MyFlexBlock2 with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }




            this.Context["GridReadOnly"] = true;

            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // The widest DateTime range is used, so no date window is applied by default.
            this.Context["StartDate"] = DateTime.MinValue;
            this.Context["EndDate"] = DateTime.MaxValue;
            // An admin never gets IfChangeEmployee, even when the BillEditEmployee setting is on.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            this.Context["ShowBillIsCustom"] = true;
            // Each of these three flags needs both its own user setting and
            // AllowDateGoodsnumberCosting. The service is asked once for each flag.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem; //启动自由项
            this.Context["ShowPrintOrder"] = true;
            this.Context["SerialPrintVisible"] = true;
            this.Context["CloseVisible"] = true;
            this.Context["BasicUnitVisible"] = false;
            this.Context["BasicUnitNumVisible"] = false;


            // Print and export permissions come from the return-notice limits, while the upload
            // permission is the general bill one.
            this.Context["isPrint"] = LimitSetting.LIMIT_BUY_REJECTIONNOTICE_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_BUY_REJECTIONNOTICE_EXPORT;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        /// <summary>
        /// 刷新单据UI
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds a fresh bill of this type from the header the page sends back, so the form
            // can be reset after a save.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }


        /// <summary>
        /// 根据往来单位查询应收应付合计信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 自动生成单据或者动作编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 根据往来单位查询员工信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 查询往来单位信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取单据表头自定义类型数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }


        /// <summary>
        /// 获取单据表头基础资料下拉
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 是否需要提示打印
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft">0草稿 1单据</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The draft argument is inverted before forwarding. A draft of 1 sends 0, and any
            // other value, such as 0 or 2, sends 1.
            int IsBill = 0;
            if (draft == 1)
            {
                IsBill = 0;
            }
            else
            {
                IsBill = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, IsBill);
        }

        /// <summary>
        /// 获取单据物理内存中的单据信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(BuyInvoiceBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyQCRejectBillInput input)
        {
            try
            {
                // Only bills that already exist (id above 0) have their reviser set to the current
                // operator. A new bill keeps the Reviser it was sent with.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;//修改后的修改人也是当前操作员
                }

                var result = BuyQCRejectBillAppService.Save(input);

                // Physical memory is updated only after Save returns normally. When a validation
                // exception is thrown, this line is skipped.
                PublicAppService.SetBillPhysicalMemory(input);

                return result;//保存单据     

            }
            catch (ValidationException ex)
            {

                // The errors of every failing object are flattened into one list and returned as a
                // result. Exceptions that are not ValidationException pass through to the caller.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }


        }

        /// <summary>
        /// 采购退货通知单草稿，单据A,转单B每个模块都有
        /// </summary>
        /// <param name="param">{IsIni}</param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // _IsIni is set on the shared public service before NewBill reads it, and it stays set
            // on that instance afterwards. If the key is absent, it is false.
            PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 按 id查询采购退货通知单  
        /// </summary>
        /// <param name="billnumberId">单据ID</param>
        /// <returns></returns>
        [WebMethod]
        public BuyQCRejectBillOutput LoadBill(long billnumberId)
        {
            // Any failure is logged with its original exception. It is then replaced by one
            // generic message, so the caller cannot tell a missing bill from any other error.
            try
            {
                return this.BuyQCRejectBillAppService.LoadBill(billnumberId, BillTypes);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("单据不存在或者被删除！");
            }
        }


        /// <summary>
        ///  判断上一张下一张单据是否存在
        /// </summary>
        /// <param name="param">{billNumberID, falg, IsIni}</param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // If a key is absent, the defaults are id -1, falg 1 and IsIni false. All three are
            // passed through unchanged, together with this page's bill type.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 查询单据加载地址
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The load address comes from SelectorUtilsService, not from the public service, and
            // any bill type can be asked for.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



        [WebMethod]
        public ResultOutput CheckGenBuyOrderBill(int billNumberID)
        {
            // Forwards the id straight to the app service and returns its check result unchanged.
            return BuyQCRejectBillAppService.CheckGenBuyOrderBill(billNumberID);
        }

        /// <summary>
        /// Unlike the generation path in Initialize, this method passes the client's dto through as
        /// it is, so FromBillType is whatever the caller sets.
        /// </summary>
        [WebMethod]
        public BuyQCRejectBillOutput QCGenBuyQCRejectBill(TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.LoadBuyQCBillInputDto dto)
        {
            return BuyQCRejectBillAppService.QCGenBuyQCRejectBill(dto);
        }



    }
}
