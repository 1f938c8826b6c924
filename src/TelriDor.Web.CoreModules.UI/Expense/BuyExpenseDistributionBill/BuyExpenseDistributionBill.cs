/*
 * Serves the expense-distribution bill page. On load it prepares the bill and a set of page flags
 * in Context, and it exposes web methods the client calls to load, save and pass the bill and to
 * fetch lookup data. Bill work goes through IBuyExpenseDistributionBillAppService, which the
 * constructor binds to the bill type. New bills, codes and reference lookups go through
 * IPublicAppService. Validation failures while saving come back as a result object rather than an
 * exception, and GridColumnsConfig sets grid column editability from per-user rights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill;
using TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
namespace TelriDor.Web.CoreModules.UI.Expense.BuyExpenseDistributionBill
{
    /// <summary>
    /// Opening the page requires the SeePage power as judged by
    /// BuyExpenseDistributionBillLimitValidator. Individual web methods add their own
    /// MethodAuthority checks on top of this.
    /// </summary>
    [NeedLogin]
    [TelriDor.Web.Core.Operator.Power.AuthorityProvider(typeof(BuyExpenseDistributionBillLimitValidator),
        BuyExpenseDistributionBillPagePowerItem.SeePage)]
    public class BuyExpenseDistributionBill : BillBaseController<BuyExpenseDistributionBillPageParams>, IBillPages, IGridConfigColumns
    {
        public BillType BillTypes { get { return BillType.BUYSHAREFEEBILL_VCHTYPE; } }
        public IBuyExpenseDistributionBillAppService BuyExpenseDistributionBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public BuyExpenseDistributionBill()
        {
            BuyExpenseDistributionBillAppService = Resolve<IBuyExpenseDistributionBillAppService>();
            // The service is bound to BillTypes here, once per page instance, before any web
            // method can call it.
            BuyExpenseDistributionBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }


        public override void Initialize()
        {
            base.Initialize();
            // Set only when an existing bill is loaded that is neither a draft nor has a nonzero
            // RedWord; the client receives it as isloadbill.
            var isloadVisitHistoryBill = false;
            // A missing parameter object and a bill number of zero or less both start a fresh
            // bill. Only a positive number loads a stored one.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYSHAREFEEBILL_VCHTYPE);
            }
            else if (pageParams.BillNumberId > 0)
            {
                var result = LoadBill(pageParams.BillNumberId);
                Context["Bill"] = result;
                if (!result.Draft && result.RedWord == 0)
                {
                    isloadVisitHistoryBill = true;
                }
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYSHAREFEEBILL_VCHTYPE);
            }
            // The remaining keys are fixed defaults for this page: the grid is editable, costing
            // is off, there is no red-word styling, the bill is not passed, and the audit-process
            // and close controls are hidden.
            Context["GridReadOnly"] = false;
            Context["Costing"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            Context["IsPass"] = false;

            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["ShowBillUpFile"] = true;
            Context["ShowBillCustom"] = true;
            // True only when the user config allows editing the employee on bills and the current
            // user is not an administrator.
            Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);
            Context["isloadbill"] =isloadVisitHistoryBill;
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;

        }

        [WebMethod]
        public BuyExpenseDistributionBillOutput LoadBill(long billnumberId)
        {
                return BuyExpenseDistributionBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// Save and Pass follow one pattern. A ValidationException is flattened into the errors of
        /// all its objects and returned as a result; any other exception propagates to the caller.
        /// </summary>
        [WebMethod]
        [TelriDor.Web.Core.Operator.Power.MethodAuthority(BuyExpenseDistributionBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(BuyExpenseDistributionBillInput buyExpenseDistributionBill)
        {
            try
            {
                return BuyExpenseDistributionBillAppService.Save(buyExpenseDistributionBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [TelriDor.Web.Core.Operator.Power.MethodAuthority(BuyExpenseDistributionBillPagePowerItem.Pass)]
        public BillResultOutput Pass(BuyExpenseDistributionBillInput buyExpenseDistributionBill)
        {
            try
            {
                return BuyExpenseDistributionBillAppService.Pass(buyExpenseDistributionBill);
            }
            catch (ValidationException ex)
            {
                return  ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
            
        }

        /// <summary>
        /// Returns a new bill header for this page's bill type, seeded from the header the client
        /// sends back.
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获取科目是否启动
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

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

        /// <summary>
        /// Reads the user's grid rights for configParams.ConfigID as rows of column name and
        /// status. Only the qty and billtotal columns are affected. Status 1 makes the column Auto
        /// for both settings, and status 2 makes it ReadOnly for the first and Auto for the second.
        /// Any other status, an empty status or any other column adds nothing. For example, rows
        /// (qty, 2) and (price, 1) yield a single entry, qty as ReadOnly. A null table returns an
        /// empty collection.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID,SessionManager.EID);
            var no = "qty,billtotal".Split(',').ToList();
            if (dt != null)
            {
                for(var i=0;i<dt.Rows.Count;i++)
                {
                    var dataname = (dt.Rows[i][0]).ToString();
                    var status= dt.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(status))
                    {
                        // Convert.ToInt32 throws FormatException on a non-numeric status, which
                        // ends the whole call.
                        var state = Convert.ToInt32(status);
                        if (no.Contains(dataname))
                        {
                            if (state == 1)
                            {
                                result.Add(dataname, DatafieldStatus.Auto, DatafieldStatus.Auto);
                            }
                            else if (state == 2)
                            {
                                result.Add(dataname, DatafieldStatus.ReadOnly, DatafieldStatus.Auto);
                            }
                        }
                       
                    }
                }
            }
            return result;
        }
    }
}
