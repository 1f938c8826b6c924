/*
 * Backs the lend-back bill page. The constructor resolves the lend-back and public application
 * services. Initialize puts a new lend-back bill, with user-dependent and fixed flags, into
 * Context. Save forwards the input to the lend-back service and returns validation errors as a
 * result instead of throwing. GetBillCode and GetSerialInfos delegate to the public service.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.LendBackBill;
using TelriDor.Web.CoreModules.Application.Stocks.LendBackBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Stocks.LendBackBill
{
    public class LendBackBill : IocResolvePage<LendBackBillPageAction>
    {
        public ILendBackBillAppService LendBackBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public LendBackBill() : base()
        {
            // Resolved once per page instance; every web method on this instance uses these same
            // service references.
            LendBackBillAppService = Resolve<ILendBackBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // A new bill of the lend-back type is built on each Initialize call, after
            // base.Initialize.
            Context["Bill"] = PublicAppService.NewBill(BillType.LENDBACK_VCHTYPE);
            // mngSerial is set to an empty string instead of the user config value, while costing
            // still comes from the user config.
            Context["mngSerial"] = "";
            Context["costing"] = UserConfigSetting.Costing;
            // True only if both the user config enables goods numbers and the public service
            // allows date goods-number costing. The service is skipped when the config is false.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // Admins always get true; other users get the upload-files limit setting.
            Context["BillUpFileVisible"] = UserInfoSetting.IsAdmin ? true : LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Audit-bill loading and save validation come from LimitSetting for the current user.
            Context["LoadAuditBill"] = LimitSetting.LIMIT_BORROW_LOAD;
            Context["VaildataSave"] = LimitSetting.LIMIT_BORROW_PASS;
            // The remaining keys get fixed values that do not depend on the user.
            Context["auditBillProcess"] = true;
            Context["isCustom"] = true;
            Context["baseVisible"] = true;
            Context["billiscustom"] = true;
            Context["IfUsePArea"] = true;
            Context["btnCloseVisible"] = true;
            Context["IfUseSerial"] = true;
            Context["SerialPrintNumVisible"] = true;
            Context["SerialPrintVisible"] = true;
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
            Context["IfNeedsDtype"] = true;
            Context["SerialDropDown"] = "";
            Context["Currencies"] = "";
        }

        [WebMethod]
        [MethodAuthority(LendBackBillPowerItem.Save)]
        public BillResultOutput Save(LendBackBillInput LendBill)
        {
            try
            {
                return LendBackBillAppService.Save(LendBill);
            }
            catch (ValidationException ex)
            {
                // Every error from every object in the exception is gathered into one list and
                // returned through AsResult. Only ValidationException is caught.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return this.PublicAppService.GetSerialInfos(serialParam);
        }
    }
}
