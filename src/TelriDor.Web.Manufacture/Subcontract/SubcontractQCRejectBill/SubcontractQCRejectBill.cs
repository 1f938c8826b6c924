/*
 * Serves the subcontract QC reject bill page: the constructor resolves a bill-specific app service
 * bound to the reject bill type and a shared public bill service, Initialize puts the bill to show
 * and the display flags into the page Context, and the web methods answer page callbacks. Loading,
 * saving and generating from a QC bill go through the bill app service. Header lookups, numbering,
 * navigation and blank bills go through the public service. Save stamps the session user on
 * existing bills and turns validation failures into a result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Arap.BuyInvoiceBill;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.Web.Core.Operator.Power;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCRejectBill
{
    /// <summary>
    /// 委外质检退货单
    /// </summary>
    public class SubcontractQCRejectBill : BillBaseController<SubcontractQCRejectBillPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type that the constructor binds the app service to; it is also passed to the
        /// new, refresh, load and navigation calls in this controller.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SUBCONTRACT_REJECTBILL_VCHTYPE; }
        }

        /// <summary>
        /// Bill-specific service used for loading, saving and generating from QC bills.
        /// </summary>
        public ISubcontractQCRejectBillAppService subcontractQCRejectBillAppService { get; }
        /// <summary>
        /// 单据公共处理服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        private BillType billType { get; }

        public SubcontractQCRejectBill()
        {
            this.subcontractQCRejectBillAppService = Resolve<ISubcontractQCRejectBillAppService>();
            // Binding happens in the constructor, so it is done before Initialize or any web
            // method reaches the service.
            this.subcontractQCRejectBillAppService.Bind(BillTypes);
            this.PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {

            base.Initialize();

            // Starts as false; only the QC-generated branch below replaces it, with the user's
            // formula recalculation setting.
            this.Context["FirstRefreshFormula"] = false;

            //1.处理新建的情况 
            //1.1 pageParams为null，为默认单据打开（从菜单发起）。

            //2.处理载入的情况 
            // 2.1 单据已保存不是草稿，载入已生成的单据信息
            if (this.pageParams == null)
            {
                // Null page parameters mean the page was opened from the menu, so a blank bill of
                // this type is shown.
                this.Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else if (this.pageParams.BillNumberId > 0 && this.pageParams.ModifyAuditBill == 0)
            {
                // 查看已存在单据
                long id = this.pageParams.BillNumberId;
                // An existing bill is loaded only when BillNumberId is positive and
                // ModifyAuditBill is 0. For example, BillNumberId 1205 with ModifyAuditBill 1
                // skips this branch and falls through to the later checks.
                SubcontractQCRejectBillOutput bill = this.LoadBill(id);

                this.Context["Bill"] = bill;
            }
            else if (this.pageParams.IsSubcontractQCGenBill)
            {
                // Only bills generated from a QC bill have their first formula refresh follow the
                // user's FormulaRecalc setting.
                this.Context["FirstRefreshFormula"] = Config.UserConfigSetting.FormulaRecalc;

                // Passes the source QC bill id, the FromIds and FromOrderBillnumberIds lists as
                // received, and the QC bill type as the source type.
                this.Context["Bill"] = this.subcontractQCRejectBillAppService.QCGenSubcontractQCRejectBill(
                    new LoadSubcontractQCBillInputDto
                    {
                        BillNumberId = this.pageParams.FromBillnumberId,
                        Ids = pageParams.FromIds,
                        FromOrderBillnumberIds = pageParams.FromOrderBillnumberIds,
                        FromBillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE.ToInt()
                    });
            }
            else
            {
                // Any other parameter combination gets a blank bill, such as a positive id with
                // ModifyAuditBill nonzero, or no id and no QC flag; the type named here equals
                // BillTypes.
                this.Context["Bill"] = PublicAppService.NewBill(BillType.SUBCONTRACT_REJECTBILL_VCHTYPE);
            }
            
            // When IsShow is 1, the first style is used and isshow is false. Null parameters or
            // any other value get the second style with isshow true.
            if (this.pageParams != null && this.pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
           

            //实际上grid整体只读
            this.Context["GridReadOnly"] = true;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["StartDate"] = DateTime.MinValue;
            this.Context["EndDate"] = DateTime.MaxValue;
            // The employee can be changed only when the bill-edit-employee setting is on and the
            // user is not an administrator.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            this.Context["ShowBillIsCustom"] = true;
            // Batch number, production date and valid date each need both the user's setting and
            // the public service's date and batch costing permission.
            this.Context["IfUseGoodsNumber"] = (UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting());
            this.Context["IfUseProduceDate"] = (UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting());
            this.Context["IfUseValidDate"] = (UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting());
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;//设置自由项
            this.Context["ShowPrintOrder"] = true;
            this.Context["SerialPrintVisible"] = true;
            this.Context["CloseVisible"] = true;
            this.Context["BasicUnitVisible"] = false;
            this.Context["BasicUnitNumVisible"] = false;
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_REJECTIONNOTICE_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_REJECTIONNOTICE_EXPORT;
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        /// <summary>
        /// 保存后使用服务器最新数据刷新
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Rebuilds the header through NewBill with the client's header as input, so the page
            // shows the server's values after a save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 通过供应商信息获取应收应付
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // The billType argument is forwarded as the caller sent it, not replaced by this
            // page's type.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 输入首单号，直接返回单据号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }


        /// <summary>
        /// 获取往来单位的职员信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }


        /// <summary>
        /// 获取自定义的数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 单据上的其他字段的车间、仓库、基础信息获取
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 打印判断
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            var d = 0;
            // The draft flag is inverted before the service call: draft 1 becomes 0, and every
            // other value, 0 included, becomes 1.
            if (draft == 1) d = 0; else d = 1;
            return PublicAppService.IsPrintTipRequired(billtype, d);
        }

        /// <summary>
        /// 获取单据辅助项
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.Add),
            MethodAuthority(SubcontractQCRejectBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(SubcontractQCRejectBillInput input)
        {
            try
            {
                // A positive BillNumberID marks an existing bill, so the session employee is
                // recorded as reviser. A new bill, with an id of 0 or below, keeps whatever
                // Reviser the client sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = TelriDor.Web.SessionManager.EID;
                }

                BillResultOutput result = this.subcontractQCRejectBillAppService.Save(
                    input as SubcontractQCRejectBillInput);
                // Runs only after the app service save returns, so a validation exception from
                // Save skips it.
                PublicAppService.SetBillPhysicalMemory(input);
                return result;
            }
            catch (ValidationException ex)
            {
                // The errors of every failing object are flattened into one list and returned as a
                // result, so the client receives the errors instead of an exception. Exceptions of
                // any other type still propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 获取空白单据
        /// </summary>
        /// <param name="param">参数，包含是否独立录入的标记</param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(Galbenia.Web.Script.HashObject param)
        {
            // IsIni defaults to false when the key is missing, and is written onto the public
            // service instance right before the blank bill is built.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }


        /// <summary>
        /// 获取已有的单据信息
        /// </summary>
        /// <param name="billnumberId">单据编号</param>
        /// <returns></returns>
        [WebMethod]
        public SubcontractQCRejectBillOutput LoadBill(long billnumberId)
        {
            try
            {
                return this.subcontractQCRejectBillAppService.LoadBill(billnumberId, BillTypes);
            }
            catch (Exception ex)
            {
                //错误显示 单据不存在或者被删除！
                this.Log.Log(LogLevel.Error, "LoadBill错误", ex);
                // Any exception from loading is logged with its details and replaced by the same
                // not-found message, not only a missing bill. Initialize's load branch therefore
                // also surfaces this message.
                throw new Exception("单据不存在或者被删除！");
            }
        }
        /// <summary>
        /// 查询上一条，下一条记录
        /// </summary>
        /// <param name="param">billNumberID、falg、IsIni</param>
        /// - billNumberID：获取next、last的单据开始点
        /// - falg：1 next，2 last
        /// - IsIni：是否为独立录入单据
        /// <returns>最后的返回结果</returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(Galbenia.Web.Script.HashObject param)
        {
            // Missing keys default to billNumberID -1, flag 1 and IsIni false. The direction key
            // is read under the name falg exactly as spelled.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int flag = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID,flag, IsIni);
        }
        /// <summary>
        /// 查询单据选择器设置
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            // Calls the static selector utility directly, without this page's bill type or
            // services.
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
