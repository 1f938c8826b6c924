/*
 * Backs the borrow bill page. Initialize places a new borrow bill and display and permission flags
 * in Context. Save sends the bill input to the borrow service under the Save power item and
 * returns validation failures as an error result. The bill-code and serial lookups go directly to
 * the public service.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill;
using TelriDor.Web.CoreModules.Application.Stocks.BorrowBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Stocks.BorrowBill
{
    public class BorrowBill : IocResolvePage<BorrowBillPageAction>
    {
        public IBorrowBillAppService BorrowBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public BorrowBill() : base()
        {
            // Services are resolved once in the constructor; Initialize and the web methods depend
            // on them being set.
            BorrowBillAppService = Resolve<IBorrowBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Each Initialize call creates a fresh bill of the borrow type through the public
            // service.
            Context["Bill"] = PublicAppService.NewBill(BillType.BORROW_VCHTYPE);
            Context["mngSerial"] = UserConfigSetting.mngSerial;
            Context["costing"] = UserConfigSetting.Costing;
            // Combines the user config flag with the service check. Example: config false gives
            // false without calling AllowDateGoodsnumberCosting, because && short-circuits.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // Admins always see the upload control; other users get the upload-files limit.
            Context["BillUpFileVisible"] = UserInfoSetting.IsAdmin ? true : LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Unlike the borrow-back page, no LoadAuditBill or VaildataSave key is set here; the
            // keys below all get fixed values.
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
        [MethodAuthority(BorrowBillPowerItem.Save)]
        public BillResultOutput Save(BorrowBillInput BorrowBill)
        {
            try
            {
                return BorrowBillAppService.Save(BorrowBill);
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every object named in the validation exception into one
                // list, and AsResult turns that list into the returned BillResultOutput.
                // Exceptions other than ValidationException propagate.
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
