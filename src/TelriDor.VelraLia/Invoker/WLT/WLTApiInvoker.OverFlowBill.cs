/*
 * Turns a string-based bill submission into an overflow bill input, with detail lines and payment
 * account rows, and hands it to a bill service bound to the request's bill type. Blank header
 * fields get defaults before parsing. Each body line can take its cargo from the warehouse, and
 * its price and total from the cost price. Drafts are saved and other bills passed; any successful
 * result is then audited with the bill number it returned. The outcome is kept in
 * _BillResultOutput and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 业务单据的保存
       
       


        #region 溢进单处理


        /// <summary>
        /// Numeric fields such as KIDIn, UserID, PID, UnitRate and RowNum must hold valid numbers:
        /// int.Parse and decimal.Parse throw on bad text, so such input ends in an exception rather
        /// than in the Errors list.
        /// </summary>
        public BillResultOutput OverFlowBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks the bill as initial; the flag is copied onto every
            // detail line.
            var isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }
            BillType = (BillType) model.BillType;
            var service = Manger.Resolve<IOverFlowBillAppService>();
            // The service is bound to the bill type before any Save, Pass or Auditing call.
            service.Bind(BillType);
            // A blank SID defaults to 2; the same value feeds the header, the period lookup and
            // every detail line.
            int sID = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);
            // The literal text "NULL" counts as blank here, and the cleaned value is written back
            // into the request.
            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }
            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
            {
                model.BillHeadData.PriceType = "0";
            }

            // When IfEditBill is not "1" the bill number is -1. CreateDate is formatted and parsed
            // back, which keeps the time only to milliseconds. TotalMoney starts as the header's
            // BillTaxTotal.
            var input = new OverFlowBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ATID = 0,
                OtherInOutType = model.BillHeadData.BusineTypeID.IsNullOrWhiteSpace() ? 0 : int.Parse(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = BillType,
                SID = sID,
                SFullName = model.BillHeadData.STypeName,
                KInID = int.Parse(model.BillHeadData.KIDIn),
                KInFullName = model.BillHeadData.KTypeNameIn,
                BillDate = model.BillHeadData.BillDate,
                Maker = int.Parse(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                RedWord = 0,
                Poster = 0,
                Reviser = 0,
                WriteOff = 0,
                RedReason = "",
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                Period = GetPeriod(model.ZTDBName,sID),
                Draft = model.Draft,
                BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                ARAPACID = 0,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
                ImportType = 1000

            };

            //明细信息
            if (input.BillNumberId <= 0)
            {
                // A non-positive edit number, for example "0", becomes -1 as well, so the bill is
                // handled the same as a new one.
                input.BillNumberId = -1;
            }
            var listDetail = new List<OverFlowInputDetail>();
            // This cargo holder is reused across lines and only replaced when a lookup runs.
            var model1 = new StockCargoModel();
            var i = 0;
            foreach (var t in model.BillBodyData)
            {
                // A line with no cargo, or cargo "0", takes the warehouse's cargo. If the lookup
                // returns null, the line keeps its value, and CargoID later becomes 0.
                if (string.IsNullOrEmpty(t.CargoIDIn) || t.CargoIDIn == "0")
                {
                    model1 = GetStockCargoInfo(model.ZTDBName, t.KIDIn);
                    if (model1 != null)
                    {
                        t.CargoIDIn = model1.CargoID;
                        t.CargoNameIn = model1.CargoFullName;
                    }
                }
                // The cost price for this product, warehouse and base quantity is looked up for
                // every line and used below as the fallback price and total.
                var costPrice = GetCostPrice(model.ZTDBName, int.Parse(t.PID), Convert.ToInt32(t.KIDIn), decimal.Parse(t.BaseQty));
                // Converts the unit price to a price per base unit, for example 12 per box at rate
                // 6 gives 2. A zero UnitRate throws DivideByZeroException.
                var price = decimal.Parse(t.UnitPrice) / decimal.Parse(t.UnitRate);
                var nprice = decimal.Parse(t.NUnitPrice) / decimal.Parse(t.UnitRate);
                // A zero base price falls back to costPrice. A zero Total becomes BaseQty times
                // costPrice, for example 5 × 3 = 15. FloatQty is read only when SideUID is set.
                // IsBaseUnitID compares the unit ids as strings.
                var item = new OverFlowInputDetail
                {
                    ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(t.EditDetailID) : -1,
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = i,
                    KID = Convert.ToInt32(t.KIDIn),
                    CargoID = string.IsNullOrEmpty(t.CargoIDIn) ? 0 : int.Parse(t.CargoIDIn),
                    CargoFullName = t.CargoNameIn,
                    PID = int.Parse(t.PID),
                    FullName = t.PTypeName,
                    UserCode = t.PTypeCode,
                    SID = sID,
                    CostingMethod = int.Parse(t.CostingMethod),
                    IsIni = isIni,
                    IfRepair = 0,
                    Qty = decimal.Parse(t.BaseQty),
                    MQty = decimal.Parse(t.UnitQty),
                    Price = price == decimal.Zero ? costPrice : price,
                    MPrice = decimal.Parse(t.UnitPrice),
                    Total = decimal.Parse(t.Total) == decimal.Zero ? decimal.Parse(t.BaseQty) * costPrice : decimal.Parse(t.Total),
                    UID = int.Parse(t.UID),
                    MUID = int.Parse(t.MUID),
                    MUnitRate = decimal.Parse(t.UnitRate),
                    MUnitMsg = "",
                    ItemID = 0,
                    GoodsNumber = t.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(t.GoodsCostOrder) ? 0 : int.Parse(t.GoodsCostOrder),
                    GoodsCostPrice = string.IsNullOrEmpty(t.GoodsCostPrice) ? decimal.Zero : decimal.Parse(t.GoodsCostPrice),
                    ProduceDate = t.ProduceDate,
                    ValidDate = t.ValidDate,
                    FloatUID =  string.IsNullOrEmpty(t.SideUID) ? -1 :  int.Parse(t.SideUID),
                    FloatUnit = t.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(t.SideUnitRate) ? decimal.Zero : decimal.Parse(t.SideUnitRate),
                    FloatUnitMsg = "",
                    FloatQty = string.IsNullOrEmpty(t.SideUID) ? decimal.Zero : decimal.Parse(t.SideUnitQty),
                    Serial = t.Serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    Remarks = t.Comment,
                    RedWord = 0,
                    IsBaseUnitID = t.MUID == t.UID ,

                    ShowOrder = int.Parse(t.RowNum)

                };

                listDetail.Add(item);
                // Recomputed after each line, so after the loop TotalMoney is the sum of the line
                // totals and replaces BillTaxTotal. With no body lines the header value stays.
                input.TotalMoney = listDetail.Sum(x => x.Total);
                i++;
            }
            input.Details = listDetail;

            var multAType = new List<ATypeDetailEntity>();

            // A null pay list leaves MultAType empty rather than null.
            if (model.BillPayDataList != null)
            foreach (var t in model.BillPayDataList)
            {
                // ParID drops the last five characters of ATypeID, so "0000100002" gives "00001",
                // and an id of five characters or fewer gives "". A blank VipID becomes -1.
                multAType.Add(new ATypeDetailEntity
                {
                    AID = Convert.ToInt32(t.AID),
                    ATypeID = t.ATypeID,
                    AFullName = t.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(t.VipID) ? -1 : int.Parse(t.VipID),
                    VipCardCode = t.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(t.Total),
                    TotalInMoney = Convert.ToDecimal(t.Total),
                    NTotalInMoney = Convert.ToDecimal(t.NTotal),
                    ParID = t.ATypeID.Substring(0, Math.Max(0, t.ATypeID.Length - 5)),
                    Comment = t.Comment,
                });
            }

            input.MultAType = multAType;

            // Drafts go to Save and all other bills to Pass; either result goes through the same
            // checks below.
            if (model.Draft)
            {
                _BillResultOutput = service.Save(input);
            }
            else
            {
                _BillResultOutput = service.Pass(input);
            }

            // Any reported errors end the call at once, so no audit runs.
            if (((_BillResultOutput.Errors != null) && (_BillResultOutput.Errors.Count>0)))
            {
                return _BillResultOutput ;
            }

            // On success, drafts included, the returned bill number is copied into the input, and
            // the audit result replaces the earlier one.
            if (_BillResultOutput.Result.Type == MsgType.Success)
            {

                input.BillNumberId = _BillResultOutput.Result.BillNumberid;

                _BillResultOutput = service.Auditing(input);

            }

            // A result that is neither an error list nor a success comes back unchanged, without
            // auditing.
            return _BillResultOutput;

        }
        #endregion
        #endregion
    }
}
