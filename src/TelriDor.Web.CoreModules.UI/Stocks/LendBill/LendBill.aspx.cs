/*
 * Backs the lend bill page. Initialize places a new lend bill in Context, together with flags that
 * are mostly fixed. Save forwards the input to the lend service, guarded by the Save power item.
 * Validation failures are returned as an error result rather than thrown. Bill codes and serial
 * information come straight from the public service.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill;
using TelriDor.Web.CoreModules.Application.Stocks.LendBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Stocks.LendBill
{
    public class LendBill : IocResolvePage<LendBillPageAction>
    {
        public ILendBillAppService LendBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public LendBill() : base()
        {
            // Both services are resolved once when the page is constructed and reused by every
            // later call.
            LendBillAppService = Resolve<ILendBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Each Initialize call asks the public service for a new bill of the lend type.
            Context["Bill"] = PublicAppService.NewBill(BillType.LEND_VCHTYPE);
            // mngSerial and costing are both empty strings here rather than user config values.
            Context["mngSerial"] = "";
            Context["costing"] = "";
            // Example: config true and AllowDateGoodsnumberCosting true gives true; any false
            // gives false, and a false config skips the service call.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["auditBillProcess"] = true;
            Context["isCustom"] = true;
            Context["baseVisible"] = true;
            Context["billiscustom"] = true;
            Context["IfUsePArea"] = true;
            // LoadAuditBill is literally true here rather than read from a limit setting.
            Context["LoadAuditBill"] = true;
            Context["btnCloseVisible"] = true;
            Context["IfUseSerial"] = true;
            Context["SerialPrintNumVisible"] = true;
            Context["SerialPrintVisible"] = true;
            // Upload visibility is true for every user here, with no admin or limit check.
            Context["BillUpFileVisible"] = true;
            Context["IfMultiCode"] = "";
            Context["IfUsePStandard"] = true;
            Context["IfUsePType"] = true;
            Context["IfUsePEntryCode"] = true;
            Context["IfUserFreeCustom"] = true;
            Context["IfDoubleUnit"] = "";
            Context["UserConfig"] = "";
            Context["NoBillCode"] = false;
            Context["GridReadOnly"] = "";
            Context["PrintDraft"] = "";
            Context["PrintOrder"] = true;
            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["IfChangeEmployee"] = false;
            // VaildataSave is fixed to true for all users on this page.
            Context["VaildataSave"] = true;

            Context["IfNeedsDtype"] = true;
            Context["SerialDropDown"] = "";
            Context["Currencies"] = "";
        }

        [WebMethod]
        [MethodAuthority(LendBillPowerItem.Save)]
        public BillResultOutput Save(LendBillInput LendBill)
        {
            try
            {
                return LendBillAppService.Save(LendBill);
            }
            catch (ValidationException ex)
            {
                // The errors from all the objects in the exception are merged into one list, and
                // AsResult converts it into the BillResultOutput the client receives. Other
                // exception types propagate.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return this.PublicAppService.GetSerialInfos(serialParam);
        }
    }
}
