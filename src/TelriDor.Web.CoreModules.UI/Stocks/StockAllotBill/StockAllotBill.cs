/*
 * Serves the stock allot bill page. The constructor resolves the allot bill service and the shared
 * public bill service, and Initialize seeds the page context with an empty bill and a set of
 * display flags. Three Ajax methods handle the rest: saving goes through the allot bill service,
 * while bill-code and serial-number queries go to the public service. Initialize and every web
 * method depend on both services having been resolved in the constructor.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Logger.BillOperationLog;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;
using System.Linq.Expressions;
using Newtonsoft.Json;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;


using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockAllotBill
{
    // 库存调拨单类
    public class StockAllotBill : TelriDor.Web.Core.Operator.IocResolvePage<StockAllotBillPageAction>
    {
        //依赖注入调拨单业务
        public Application.Stocks.StockAllotBill.IStockAllotBillAppService StockAllotBillAppService { get; }
        public BillPublicService.Common.IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public StockAllotBill()
        {
            // Both services are resolved once, in the constructor, so Initialize and every web
            // method on this page instance use the same two instances.
            StockAllotBillAppService = base.Resolve<TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.IStockAllotBillAppService>();
            PublicAppService = base.Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Initialize always puts a freshly created allot bill into the context; this page
            // never loads a saved bill, whatever the request carries.
            base.Context["Bill"] = PublicAppService.NewBill(BillType.ALLOT_VCHTYPE);
            base.Context["IfChangeEmployee"] = false;
            base.Context["IfUseCargoSpace"] = true;
            // Batch number, production date and valid date tracking each need both the user
            // setting and the public service's permission for date and batch costing; if either is
            // false, the flag is false.
            base.Context["IfUseGoodsNumber"] = (TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["IfUseMulKtype"] = true;
            base.Context["IfUsePAssistantUnit"] = true;
            base.Context["IfUseProduceDate"] = (TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["IfUserFreeCustom"] = true;
            base.Context["IfUseSerial"] = true;
            base.Context["IfUseValidDate"] = (TelriDor.Web.Config.UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting());
            base.Context["IsAccountQtyVisible"] = true;
            base.Context["QueryAtypeVisible"] = true;
            // The red-word text and colour start empty, and the serial drop-down starts with no
            // print options.
            base.Context["RedWord"] = "";
            base.Context["RedWordColor"] = "";
            base.Context["SerialDropDown"] = "";
            base.Context["SerialPrintVisible"] = true;
            base.Context["ShowAuditBillProcess"] = true;
            base.Context["ShowBillCustom"] = true;
            base.Context["ShowBillUpFile"] = true;
            base.Context["ShowGridComment"] = true;
            base.Context["ShowGridMUnitCode"] = true;
            base.Context["ShowPrintOrder"] = true;
        }
        /// <summary>
        /// 保存库存调拨单
        /// </summary>
        /// <param name="StockAllotBill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        [TelriDor.Web.Core.Operator.Power.MethodAuthority(StockAllotBillPowerItem.Save)]
        public BillResultOutput Save(TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos.StockAllotBillInput StockAllotBill)
        {
            try
            {
                // Validation failures from the service are caught below and returned as an error
                // result; any other exception reaches the caller unchanged.
                return StockAllotBillAppService.Save(StockAllotBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException validationException)
            {
                // Errors from every invalid object are flattened into one list, so two objects
                // with three errors each give a six-item result.
                return validationException.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 通过客户取对应单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 根据条件获得序列号信息
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
    }
}
