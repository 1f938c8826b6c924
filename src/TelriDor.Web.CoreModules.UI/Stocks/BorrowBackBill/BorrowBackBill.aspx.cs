/*
 * Backs the borrow-back bill page. The constructor resolves the borrow-back and public application
 * services. Initialize then stores a new borrow-back bill and a set of display and permission
 * flags in Context. Save sends the bill input to the borrow-back service and returns validation
 * failures as an error result. GetBillCode and GetSerialInfos pass straight through to the public
 * service.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBackBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Stocks.BorrowBackBill
{
    public class BorrowBackBill : IocResolvePage<BorrowBackBillPageAction>
    {
        public IBorrowBackBillAppService BorrowBackBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Both services are resolved once per page instance and kept in get-only properties, so
        /// every later web method call on this instance reuses them.
        /// </summary>
        public BorrowBackBill() : base()
        {
            BorrowBackBillAppService = Resolve<IBorrowBackBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // A fresh bill of the borrow-back type is created by the public service on every
            // Initialize call, after the base setup has run.
            Context["Bill"] = PublicAppService.NewBill(BillType.BORROWBACK_VCHTYPE);
            Context["mngSerial"] = UserConfigSetting.mngSerial;
            Context["costing"] = UserConfigSetting.Costing;
            // True only when the user config enables goods numbers and the public service also
            // allows date goods-number costing. When the config flag is false, && short-circuits
            // and the service is not called. Example: config true and service false gives false.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // Admins always get true; any other user gets the upload-files limit setting.
            Context["BillUpFileVisible"] = UserInfoSetting.IsAdmin ? true : LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Audit-bill loading and save validation take the borrow-back limit settings for the
            // current user.
            Context["LoadAuditBill"] = LimitSetting.LIMIT_BORROW_BACK_LOAD;
            Context["VaildataSave"] = LimitSetting.LIMIT_BORROW_BACK_PASS;
            // From here on each key gets a fixed value that does not depend on the user: true,
            // false or an empty string.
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
        [MethodAuthority(BorrowBackBillPowerItem.Save)]
        public BillResultOutput Save(BorrowBackBillInput BorrowBackBill)
        {
            try
            {
                return BorrowBackBillAppService.Save(BorrowBackBill);
            }
            catch (ValidationException ex)
            {
                // Validation failures come back as a normal result rather than an exception. The
                // errors of every invalid object are flattened into one list and wrapped by
                // AsResult. Any other exception type is not caught and propagates.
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
