/*
 * Handles the payment bill page's AJAX endpoints. Each endpoint passes straight through to
 * PublicAppService (shared lookups, codes, defaults) or PaymentBillAppService (save, pass, load,
 * delete, rebalance), both resolved in the constructor. Endpoints that can fail validation catch
 * ValidationException and merge every object's errors into one list returned as a
 * BillResultOutput, so the client receives failures as data; any other exception still propagates.
 * PublicAppService._IsIni is shared mutable state written by the constructor, Initialize and
 * GetNewBillData, so the bill created next depends on which of them ran last. GridColumnsConfig
 * supplies per-user column states to the bill grid.
 */
namespace TelriDor.Web.CoreModules.UI.Arap.PaymentBill
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
    using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
    using TelriDor.Web.Core.Pages;
    using System;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.PushMessageSDK;
    using TelriDor.Web.Core;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.FrameWorks.ControlsEx;

    partial class PaymentBill
    {
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Uses the overload that takes the submitted header, while the private NewBill below
            // builds from BillTypes alone.
            return this.PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return this.PublicAppService.GetAccountCurrency();
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return this.PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return this.PublicAppService.GetBtypeNArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid) {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位默认信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return this.PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return this.PublicAppService.GetBillHearderDiyData(billtype);
        }
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取自动弹出打印必填提示选项
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the draft flag to the service argument: draft == 1 gives 0, and any other
            // value, including 0, gives 1.
            var m = 0;
            if (draft == 1)
            {
                m=0;
            }
            else
            {
                m = 1;
            }
            return this.PublicAppService.IsPrintTipRequired(billtype, m);//判断是否显示必填提示框
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return this.PublicAppService.GetBillAssist(billAssist);
        }


        /// <summary>
        /// 创建一张新单据
        /// </summary>
        /// <returns></returns>
        private BillHeaderDto NewBill()
        {
            // Called by Initialize when no positive bill number is given, after the constructor
            // has already set PublicAppService._IsIni from the query string.
            return this.PublicAppService.NewBill(this.BillTypes);
        }

        [WebMethod]
        [MethodAuthority(PaymentBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(PaymentBillInput saleBill)
        {
            try
            {
                // Gated by the Pass power item and logged as a Pass operation;
                // SetBillPhysicalMemory runs only when Pass returns without throwing.
                var result = this.PaymentBillAppService.Pass(saleBill);
                this.PublicAppService.SetBillPhysicalMemory(saleBill);


                return result;
            }
            catch (ValidationException e)
            {
                // Merges the errors of every failed object into one list, e.g. two objects
                // carrying 1 and 2 errors produce a result with 3 errors.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [MethodAuthority(PaymentBillPagePowerItem.Pass)]
        public BillResultOutput AllModify(PaymentBillInput saleBill)
        {
            try
            {
                // Calls the same PaymentBillAppService.Pass as Pass, but has no operation-log
                // attribute and does not call SetBillPhysicalMemory.
                return this.PaymentBillAppService.Pass(saleBill);
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public BillResultOutput Auditing(PaymentBillInput parmentbill)
        {
            // Has no ValidationException handler, so validation failures here reach the caller as
            // exceptions rather than as a result.
            return this.PaymentBillAppService.Auditing(parmentbill);
        }

        [WebMethod]
        [MethodAuthority(PaymentBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(PaymentBillInput parmentbill)
        {
            try
            {
                // SaveDraft rights map to modify rights for an existing bill and to create rights
                // for a new one, as PaymentBillLimitValidator decides; the call is logged as a
                // Modify operation.
                var result = this.PaymentBillAppService.Save(parmentbill);
                this.PublicAppService.SetBillPhysicalMemory(parmentbill);//获取上次操作的单据

                return result;
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public PaymentBillOutput LoadBill(long billnumberId)
        {
            return this.PaymentBillAppService.LoadBill(billnumberId);
        }

        [WebMethod]
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            return this.PaymentBillAppService.LoadOrder(orderIDs);
        }

        [WebMethod]
        public BillResultOutput PassReBalance(PaymentBillInputBalance paymentBill)
        {
            try
            {
                // Failures are returned through the same merged-error result as Save and Pass.
                return this.PaymentBillAppService.PassReBalance(paymentBill);
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public BillResultOutput DeleteProcess(PaymentBillInput paymentBill)
        {
            try
            {
                var result = this.PaymentBillAppService.DeleteProcess(paymentBill);
                return result;
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public TelriDor.ResultOutput RevokeAuditBill(PaymentBillInput paymentBill)
        {
            // The request carries the current session's EID along with the bill's number and type;
            // the call is logged as ReverseAudit.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = paymentBill.BillNumberId;
            revokeAuditParams.BillType = paymentBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        [WebMethod]
        public bool IsContainAudit(PaymentBillInput paymentBill)
        {
            // Builds the same parameters as RevokeAuditBill but leaves EID unset, passing only the
            // bill number and type.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = paymentBill.BillNumberId;
            revokeAuditParams.BillType = paymentBill.BillType;
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);

        }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection _columnConfig = new FxGridColumnsConfigCollection();
            // Each row holds a column key in field 0 and a status in field 1 for this grid config
            // and the current user.
            var list = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var notGridRightList = "ntotal,total,remarks".Split(',').ToList();  // 单据表格中的列权限
            // A null table adds nothing, so the grid gets an empty collection.
            if (list != null)
            {
                for (var i = 0; i < list.Rows.Count; i++)
                {
                    var gridKey = list.Rows[i][0].ToString();
                    var value = list.Rows[i][1].ToString();

                    if (!string.IsNullOrEmpty(value))
                    {
                        // A non-empty value that is not numeric makes Convert.ToInt32 throw.
                        var status = Convert.ToInt32(value);

                        // Only ntotal, total and remarks are configured: status 1 gives Auto/Auto,
                        // status 2 gives Required/Auto, and any other status or key adds nothing.
                        if (notGridRightList.Contains(gridKey))
                        {
                            if (status == 1)
                            {
                                _columnConfig.Add(gridKey, DatafieldStatus.Auto, DatafieldStatus.Auto);
                            }
                            else if (status == 2)
                            {
                                _columnConfig.Add(gridKey, DatafieldStatus.Required, DatafieldStatus.Auto);
                            }
                        }
                    }
                }
            }
            return _columnConfig;
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the shared flag before NewBill so the new bill follows the client's IsIni
            // (default false); the flag stays set for later calls on this service.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        { 
            // Missing keys default to billNumberID -1, a flag of 1 read from the key "falg", and
            // IsIni false.
            var billnumid = param.GetValue<long>("billNumberID", -1);
            var flag = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billnumid, flag, isIni);

        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Goes to SelectorUtilsService rather than PublicAppService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
