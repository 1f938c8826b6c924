/*
 * Serves the bill page for BillType.COMMISSION_BUY_BACK_VCHTYPE. Initialize always starts a blank
 * bill and sets mostly fixed display switches in Context. Three lookups and Save answer the page's
 * AJAX calls through IPublicAppService and IStBackBillAppService, both resolved once in the
 * constructor. StBackBillPageAction supplies the page's only limit item, the Save right, and the
 * same power item guards Save through its attribute.
 */
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application.Buy.StBackBill;
using TelriDor.Web.CoreModules.Application.Buy.StBackBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Buy.StBackBill
{
    public class StBackBill : IocResolvePage<StBackBillPageAction>
    {
        public IStBackBillAppService StBackBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        public StBackBill()
        {
            StBackBillAppService = Resolve<IStBackBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // There is no pageParams branch: an existing bill is never loaded here, and every
            // visit gets a new bill.
            Context["Bill"] = PublicAppService.NewBill(BillType.COMMISSION_BUY_BACK_VCHTYPE);
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPass"] = false;
            Context["PrePrices"] = PublicAppService.GetBuyPriceTypeList();
            Context["ShowGridComment"] = false;
            Context["CloseVisible"] = true;
            Context["HasDiscount"] = true;
            Context["HasTax"] = true;
            Context["IfChangeEmployee"] = false;
            Context["IfDoubleUnit"] = "";
            Context["IfMultiCode"] = true;
            Context["IfUseCargoSpace"] = true;
            // Goods number, produce date and valid date each need both their user setting and
            // AllowDateGoodsnumberCosting. If the latter is false, all three stay off whatever the
            // settings say.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber&& PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseMulKtype"] = true;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = true;
            Context["IfUseSerial"] = true;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["PriceInfo"] = "";
            Context["QueryAtypeVisible"] = true;
            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["SerialDropDown"] = "";
            Context["SerialPrintVisible"] = true;
            Context["ShowAuditBillProcess"] = true;
            Context["ShowBillCustom"] = true;
            Context["ShowBillUpFile"] = true;
            Context["ShowGridMUnitCode"] = true;
            Context["ShowImportBill"] = true;
            Context["ShowPriceadjust"] = true;
            Context["ShowPrintOrder"] = true;
            Context["ShowWarehouseoutday"] =  true; 
            Context["UserTransport"] = true;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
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
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        [WebMethod]
        [MethodAuthorityAttribute(StBackBillPagePowerItem.Save)]
        public BillResultOutput Save(StBackBillInput StBackBill)
        {

            try
            {
                return StBackBillAppService.Save(StBackBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Errors from all validated objects are flattened into one returned result instead
                // of being thrown; other exceptions propagate.
                return (from i in ex.Objects
                        from e in i.Errors
                        select e).ToList().AsResult();
            }

        }
    }
    /// <summary>
    /// Builds the page's limit list. Only Save is covered, so other page actions get no item here.
    /// </summary>
    public class StBackBillPageAction : BasePageLimitAction<StBackBillPagePowerItem>
    {

        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> list = new List<LimitItem>();
            // Passes a lambda rather than the current value, so the indexer is read whenever
            // HasItemPower invokes it instead of when the list is built.
            var saveItem = new LogicItemAction(new HasItemPower(() => this[StBackBillPagePowerItem.Save]));
            saveItem.ParamName = "save";
            list.Add(saveItem);
            return list;
        }
    }
}
