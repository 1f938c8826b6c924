/*
 * Builds a stock-check bill from a submitted request, then saves it as a draft or passes it,
 * depending on the request's Draft flag. The bill is always new, and the counting warehouse and
 * staff come from the header. Each body row has its cargo filled in place from the warehouse when
 * missing and its cost price settled by the effective costing method. It is then mapped to one
 * detail carrying the counted and book quantities. The service is bound to the bill type before it
 * is called.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 盘点单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput StockCheckBill(SubmitBillReqData model)
        {
            var billType = (BillType)model.BillType;
            var sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);//员工ID

            var stockCheckBillAppService = Manger.Resolve<IStockCheckBillAppService>();
            stockCheckBillAppService.Bind(billType);

            // The account's costing method is read once; on each row, a value of 4 is replaced by
            // the product's own method.
            var costingMethod = GetCosting(model.ZTDBName);

            var input = new StockCheckBillInput()
            {
                Reviser = 0,
                BillNumberId = -1,
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                Draft = model.Draft,
                KID = Convert.ToInt32(model.BillHeadData.KIDIn),
                KFullName = model.BillHeadData.KTypeNameIn,
                Maker = Convert.ToInt32(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                BillDate = model.BillHeadData.BillDate,
                SID = sid,
                SFullName = model.BillHeadData.STypeName,
                EID = Convert.ToInt32(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billType,
                BillCode = model.BillHeadData.BillCode,
                IfRepair = false,
                IfSerialCheck = GetUniqueIsUsed(model.ZTDBName),
                StockQtyEndDate = !string.IsNullOrEmpty(model.BillHeadData.EndDate) ? Convert.ToDateTime(DateTime.Now.ToString(model.BillHeadData.EndDate)) : Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")),
                Comment = model.BillHeadData.Comment
            };

            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }

            var dInputs = new List<StockCheckBillInputDetai>();
            var stockCargoModel = new StockCargoModel();
            int rowIndex = 0;
            // Each body row is changed in place: an empty or "0" cargo is replaced from the
            // warehouse lookup when that lookup returns a value.
            foreach (var item in model.BillBodyData)
            {
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    stockCargoModel = this.GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (stockCargoModel != null)
                    {
                        item.CargoIDIn = stockCargoModel.CargoID;
                        item.CargoNameIn = stockCargoModel.CargoFullName;
                    }
                }
                // Only costing method 3 keeps a cost price, and a blank one is sent as 0; every
                // other method sends -1. For example, account method 4 with a product method of 3
                // keeps the row's price.
                int _cm = costingMethod;
                if (_cm == 4)
                {
                    _cm = GetPTypeCostingMethod(model.ZTDBName,int.Parse(item.PID));
                }
                if (_cm != 3)
                {
                    item.GoodsCostPrice = "-1";
                }
                else
                {
                    item.GoodsCostPrice = item.GoodsCostPrice.IsNullOrWhiteSpace() ? "0" : item.GoodsCostPrice;
                }

                // Book quantities in other units are derived from StockQty: StockQty 10 with
                // UnitRate 6 gives Stockmqty 60. StockFloatQty uses SideUnitRate the same way and
                // is 0 when the row has no side unit. Serial must not be null, because its Length
                // is read. The detail's KID is the header warehouse, not the row's.
                dInputs.Add(new StockCheckBillInputDetai()
                {
                    __RowIndex = rowIndex,
                    BillType = billType,
                    KID = Convert.ToInt32(model.BillHeadData.KIDIn),
                    CargoID = Convert.ToInt32(item.CargoIDIn),
                    CargoFullName = item.CargoNameIn,
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    CostingMethod = int.Parse(item.CostingMethod),
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                    SerialLength = item.Serial.Length,
                    IfSerial = Convert.ToInt32(item.IfSerial),
                    StockQty = string.IsNullOrEmpty(item.StockQty)?decimal.Zero:decimal.Parse(item.StockQty),
                    Stockmqty= string.IsNullOrEmpty(item.StockQty) ? decimal.Zero : decimal.Parse(item.StockQty)*decimal.Parse(item.UnitRate),
                    StockFloatQty = string.IsNullOrEmpty(item.SideUID) || string.IsNullOrEmpty(item.StockQty) ? decimal.Zero : Convert.ToDecimal(item.StockQty) * Convert.ToDecimal(item.SideUnitRate),
                    Serial = item.Serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    RedWord = 0,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    ShowOrder = int.Parse(item.RowNum)
                });
                rowIndex++;
            }
            input.Details = dInputs;

            LoggerExtension.Info(Logger, "提交盘点单json：" + JsonConvert.SerializeObject(input));

            // A draft is only saved; otherwise Pass is called with the same input.
            if (model.Draft)
            {
                return stockCheckBillAppService.Save(input);
            }
            return stockCheckBillAppService.Pass(input);

        }
    }
}
