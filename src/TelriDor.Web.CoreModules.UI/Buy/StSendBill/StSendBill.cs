/*
 * Serves the consignment send bill page. The constructor resolves the send bill service and the
 * shared public service. Initialize fills the page context with a blank send bill, the buy price
 * type list and display flags, and the Ajax methods pass code, employee, serial and stock queries
 * to the shared service. Save is the only method that writes; it goes to the send bill service and
 * needs the Save power exposed by StSendBillPageAction.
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
using TelriDor.Web.CoreModules.Application.Buy.StSendBill;
using TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Buy.StSendBill
{
    public class StSendBill : IocResolvePage<StSendBillPageAction>
    {
        public IStSendBillAppService StSendBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        public StSendBill()
        {
            StSendBillAppService = Resolve<IStSendBillAppService>();
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The blank bill is created with the consignment send type (COMMISSION_BUY_SEND_VCHTYPE), and this page saves it as a send
            // bill.
            Context["Bill"] = PublicAppService.NewBill(BillType.COMMISSION_BUY_SEND_VCHTYPE);
            Context["CloseVisible"] = true;
            Context["Currencies"] = "";
            Context["IfDoubleUnit"] = "";
            Context["IfMultiCode"] = true;
            Context["IfUseCargoSpace"] = true;
            // The goods number, produce date and valid date flags are true only when the user
            // setting and AllowDateGoodsnumberCosting both hold; && skips the service call
            // whenever the setting is false.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseMulKtype"] = true;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = true;
            Context["IfUseSerial"] = true;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IsAccountQtyVisible"] = true;
            Context["IsUnitAccoutQtyVisible"] = true;
            Context["PriceInfo"] = "";
            Context["RedWord"] = "";
            Context["RedWordColor"] = "";
            Context["SerialDropDown"] = "";
            Context["SerialPrintVisible"] = true;
            Context["ShowBillCustom"] = true;
            Context["ShowBillUpFile"] = true;
            Context["ShowGridMUnitCode"] = true;
            Context["ShowImport"] = true;
            Context["ShowImportBill"] = true;
            Context["ShowPriceadjust"] = true;
            Context["ShowPrintOrder"] = true;
            Context["ShowPtypeDetail"] = true;
            Context["ShowStockDistribute"] = true;
            Context["ShowVkInfo"] = true;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] =false;
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPass"] = false;
            Context["ShowGridComment"] = false;
            // The buy price type list is used here, unlike the general list on the gather bill
            // page.
            Context["PrePrices"] = PublicAppService.GetBuyPriceTypeList();
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
        }

        #region Ajax Method
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Bill code generation is left entirely to the shared service; the page passes the DTO
            // on without changing it.
            return  PublicAppService.GetBillCode(bill);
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

        //获取多商品当前仓库可用库存
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Takes a whole list of PtypeStockDto and returns a list, so many goods lines can be
            // queried in one Ajax call instead of one call per item.
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        //获取多商品当前仓库虚拟库存
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Has the same list-in, list-out shape as MultGoodsStocksQTY, so the client can send
            // the same list to both methods.
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        [WebMethod]
        [MethodAuthority(StSendBillPagePowerItem.Save)]
        public BillResultOutput Save(StSendBillInput StSendBill)
        {
            try
            {
                return StSendBillAppService.Save(StSendBill);
            }
            catch (ValidationException ex)
            {
                // Validation errors from all failing objects are merged into one list and returned
                // as a result; other exceptions go up to the caller.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        #endregion

    }

}
