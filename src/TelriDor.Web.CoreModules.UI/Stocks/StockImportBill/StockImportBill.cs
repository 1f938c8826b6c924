/*
 * Backs the estimated stock-in bill page. The constructor resolves the bill and public services,
 * and Initialize fills Context with a new bill and display flags. Each web method passes its
 * request to one service call, and Save catches validation exceptions and returns them as a
 * result.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Stocks.StockImportBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using Validation = TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockImportBill
{
  /// <summary>
  ///暂估入库单  StockImportBill
  /// </summary>

  public class StockImportBill : IocResolvePage<StockImportBillPageAction>
  {
    public IStockImportBillAppService StockImportBillAppService { get; }

    public IPublicAppService PublicAppService { get; }

    public StockImportBill()
    {
      // Resolved in the constructor, so both services exist before Initialize or any web method
      // runs on this instance.
      StockImportBillAppService = Resolve<IStockImportBillAppService>();
      PublicAppService = Resolve<IPublicAppService>();
    }

    public override void Initialize()
    {
      base.Initialize();
      // BillType.ESTIMATE_RK_184 is what distinguishes this page's new bill; the remaining Context
      // keys mirror the stock-out page's set.
      Context["Bill"] = this.PublicAppService.NewBill(BillType.ESTIMATE_RK_184);



      Context["GridReadOnly"] = false;
      Context["BillTypeIsReadOnly"] = false;
      Context["doubleunit"] = UserConfigSetting.DoubleUnit;
      Context["CloseVisible"] = true;
      Context["IfUseCargoSpace"] = true;
      // Each of these three flags needs both the user's config switch and
      // AllowDateGoodsnumberCosting, and the service call is repeated for each flag.
      Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
      Context["IfUseMulKtype"] = true;
      Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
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
    ///     暂估入库单 保存
    /// </summary>
    /// <param name="StockImportBill">传入Dto实体</param>
    /// <returns></returns>

    [WebMethod]
    [MethodAuthorityAttribute(StockImportBillPowerItem.Save)]
    public BillResultOutput Save(StockImportBillInput StockImportBill)
    {
      try
      {
        return this.StockImportBillAppService.Save(StockImportBill);
      }
      catch (Validation.ValidationException ex)
      {
        // A ValidationException becomes a normal BillResultOutput holding the errors of all its
        // objects; other exception types are not caught and propagate to the caller.
        return ValidationExtension.AsResult(ex.Objects.SelectMany(i => i.Errors).ToList());
      }
    }

    [WebMethod]
    public string GetBillCode(BillCodeDto bill)
    {
      return PublicAppService.GetBillCode(bill);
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
