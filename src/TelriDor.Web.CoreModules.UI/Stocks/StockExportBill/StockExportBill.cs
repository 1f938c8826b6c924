/*
 * Backs the estimated stock-out bill page. The constructor resolves two services, Initialize seeds
 * the page Context with a fresh bill and display flags, and each web method forwards an Ajax call
 * to one of those services. Save turns validation exceptions into an error result instead of
 * letting them escape.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.StockExportBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockExportBill.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using Validation = TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockExportBill
{
  /// <summary>
  ///暂估出库单
  /// </summary>
  public class StockExportBill : IocResolvePage<StockExportBillPageAction>
  {

    public IStockExportBillAppService StockExportBillAppService { get; }

    public IPublicAppService PublicAppService { get; }

    public StockExportBill()
    {
      // Both services are resolved once per page instance, so every web method below uses these
      // same instances rather than resolving its own.
      StockExportBillAppService = Resolve<IStockExportBillAppService>();
      PublicAppService = Resolve<IPublicAppService>();
    }


    /// <summary>
    ///暂估出库单
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      // base.Initialize runs first, so these keys are set after the base setup;
      // BillType.ESTIMATE_CK_195 ties this page's new bill to the stock-out kind.
      Context["Bill"] = this.PublicAppService.NewBill(BillType.ESTIMATE_CK_195);

      Context["GridReadOnly"] = false;
      Context["BillTypeIsReadOnly"] = false;
      Context["doubleunit"] = UserConfigSetting.DoubleUnit;
      Context["CloseVisible"] = true;
      Context["IfUseCargoSpace"] = true;
      // Goods number, produce date and valid date each need both the user setting and a true
      // AllowDateGoodsnumberCosting; if either is false, the flag is set to false.
      Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting(); ;
      Context["IfUseMulKtype"] = true;
      Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting(); ;
      Context["IfUserFreeCustom"] = true;
      Context["IfUseSerial"] = true;
      Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
      Context["SerialDropDown"] = "";
      Context["SerialPrintNumVisible"] = true;
      Context["SerialPrintVisible"] = true;
      Context["ShowAuditBillProcess"] = true;
      Context["ShowBillCustom"] = true;
      Context["ShowBillUpFile"] = true;
      Context["showcode"] = true;
      Context["ShowPrintOrder"] = true;
    }

    /// <summary>
    ///     暂估出库单 保存
    /// </summary>
    /// <param name="StockExportBill">传入Dto实体</param>
    /// <returns></returns>

    [WebMethod]
    [MethodAuthorityAttribute(StockExportBillPowerItem.Save)]
    public BillResultOutput Save(StockExportBillInput StockExportBill)
    {
      try
      {
        return this.StockExportBillAppService.Save(StockExportBill);
      }
      catch (Validation.ValidationException ex)
      {
        // Errors from every object in the exception are flattened into one list, so the client
        // receives all validation failures in a single result rather than only the first object's.
        return ValidationExtension.AsResult(ex.Objects.SelectMany(i => i.Errors).ToList());
      }
    }

    /// <summary>
    ///     获取专项信息
    /// </summary>
    /// <returns></returns>
    [WebMethod]
    public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
    {
      return PublicAppService.GetAtypeInfo(sid, billType);
    }


    [WebMethod]
    public string GetBillCode(BillCodeDto bill)
    {
      return PublicAppService.GetBillCode(bill);
    }

    /// <summary>
    ///     序列
    /// </summary>
    /// <param name="serialParam"></param>
    /// <returns></returns>
    [WebMethod]
    public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
    {
      return PublicAppService.GetSerialInfos(serialParam);
    }

  }

}
