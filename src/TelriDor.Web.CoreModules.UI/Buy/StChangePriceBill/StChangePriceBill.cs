/*
 * Serves the consignment change-price bill page. The constructor resolves the change-price bill
 * service and the shared public service. Initialize fills the page context with a new bill of the
 * change-price type and fixed display flags, and the Ajax methods send bill code and employee
 * lookups straight to the shared service. Save goes to the change-price service and needs the Save
 * power, which StChangePriceBillPageAction gives to the page under the name "save".
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Linq;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill;
using TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Buy.StChangePriceBill
{
    /// <summary>
    /// 采购调价
    /// </summary>
    public class StChangePriceBill : IocResolvePage<StChangePriceBillPageAction>
    {
        public IStChangePriceBillAppService StChangePriceBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public StChangePriceBill()
        {
            StChangePriceBillAppService = Resolve<IStChangePriceBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Each Initialize call puts the bill returned by NewBill into the context; the other
            // entries are fixed view flags, except IsMngSerial, which copies the user setting.
            Context["Bill"] = PublicAppService.NewBill(BillType.COMMISSION_BUY_CHANGE_PRICE_VCHTYPE);
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPass"] = false;
            Context["ShowGridComment"] = false;
            Context["CloseVisible"] = true;
            Context["Currencies"] = "";
            Context["IfDoubleUnit"] = "";
            Context["IfMultiCode"] = true;
            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["ShowBillCustom"] = true;
            Context["ShowBillUpFile"] = true;
            Context["ShowGridMUnitCode"] = true;
            Context["ShowPrintOrder"] = true;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
        }


        #region Ajax Method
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
        [MethodAuthority(StChangePriceBillPagePowerItem.Save)]
        public BillResultOutput Save(StChangePriceBillInput StChangePriceBill)
        {
            try
            {
                return StChangePriceBillAppService.Save(StChangePriceBill);
            }
            catch (ValidationException ex)
            {
                // A validation failure comes back as a result, not as an exception: the errors of
                // every failing object are joined into one list, so objects with one and two
                // errors give a three-item list. Any other exception goes up to the caller.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #endregion
    }

}
