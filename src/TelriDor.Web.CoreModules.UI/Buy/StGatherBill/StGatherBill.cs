/*
 * Serves the consignment gather bill page in the same way as the other buy pages. The constructor
 * resolves the gather bill service and the shared public service. Initialize loads a blank bill,
 * the matching price style, the general price type list and display flags into the page context,
 * and the Ajax methods pass lookups to the shared service. Save is the one method that goes to the
 * gather bill service, and it needs the Save power that StGatherBillPageAction lists as "save".
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Buy.StGatherBill;
using TelriDor.Web.CoreModules.Application.Buy.StGatherBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Buy.StGatherBill
{
    /// <summary>
    /// Page for the gather bill, built on the consignment gathering bill type (COMMISSION_BUY_GATHERING_VCHTYPE).
    /// </summary>
    public class StGatherBill : IocResolvePage<StGatherBillPageAction>
    {
        public IStGatherBillAppService StGatherBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        public StGatherBill()
        {
            StGatherBillAppService = Resolve<IStGatherBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["Bill"] = PublicAppService.NewBill(BillType.COMMISSION_BUY_GATHERING_VCHTYPE);
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPass"] = false;
            Context["ShowGridComment"] = false;
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            // The price style is looked up by the numeric value of COMMISSION_BUY_GATHERING_VCHTYPE, so it matches the
            // bill created above.
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)BillType.COMMISSION_BUY_GATHERING_VCHTYPE);
            // PrePrices holds the general price type list here, while the send bill page uses the
            // buy price type list.
            Context["PrePrices"] = PublicAppService.GetPriceTypeList();
            Context["CloseVisible"] = true;
            Context["Costing"] = "";
            Context["Currencies"] = "";
            Context["IfChangeEmployee"] = false;
            Context["IfDoubleUnit"] = "";
            Context["IfMultiCode"] = true;
            // The goods number, produce date and valid date flags are true only when the user
            // setting and AllowDateGoodsnumberCosting are both true. Because && stops early, the
            // service is not called for a flag whose setting is false, and when all three settings
            // are off it is not called at all.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = true;
            Context["IfUseSerial"] = true;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["PerformanceVisible"] = true;
            Context["PriceInfo"] = "";
            Context["QueryAtypeSaleCostVisible"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["SerialDropDown"] = "";
            Context["SerialPrintVisible"] = true;
            Context["ShowAuditBillProcess"] = true;
            Context["ShowBalanceProcess"] = true;
            Context["ShowBillCustom"] = true;
            Context["ShowBillUpFile"] = true;
            Context["ShowGridMUnitCode"] = true;
            Context["ShowImport"] = true;
            Context["ShowPriceadjust"] = true;
            Context["ShowPrintOrder"] = true;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
        }

        #region Ajax Method
        [WebMethod]
        public ACBillAtypeDto  GetAtypeInfo(int sid, int billType)
        {
            // billType is passed through unchanged: the caller picks it, unlike the price style
            // lookup in Initialize, which is fixed to this page's bill type.
            return PublicAppService.GetAtypeInfo(sid,billType);
        }

        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // Both strings are passed on as given; the shared service parses them and decides what
            // the returned string means.
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return  PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        [WebMethod]
        [MethodAuthority(StGatherBillPagePowerItem.Save)]
        public BillResultOutput Save(StGatherBillInput StGatherBill)
        {
            try
            {
                return StGatherBillAppService.Save(StGatherBill);
            }
            catch (ValidationException ex)
            {
                // A ValidationException turns into a failed result that holds every error of every
                // object it lists, flattened in order; other exceptions are not caught.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

    }

}
