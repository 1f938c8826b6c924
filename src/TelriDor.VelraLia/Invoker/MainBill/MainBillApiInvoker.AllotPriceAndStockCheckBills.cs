/*
 * Turns a submitted bill request into service inputs for two stock bill kinds and returns the
 * service's result. Each method builds a header from BillHeadData and fills missing storage areas
 * from the warehouse default. It joins each line's serials, builds one detail per body line, then
 * saves a draft or posts a non-draft through a service resolved from Manger. The price-adjustment
 * bill also audits after a successful save or post and sends reversals straight to RedWord. The
 * stock-count bill is only saved or posted. Both methods write the filled-in area and cost values
 * back into the request's body items.
 */
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.Basic;


namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region  调价单提交三合一
        /// <summary>
        /// 调价单提交三合一
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public TelriDor.Web.Core.Billings.BillResultOutput AllotPriceBill(SubmitBillReqData model)
        {
            // The request's numeric bill type is cast to the enum without a range check, so an
            // undefined number still passes through to the header and lines.
            BillType bntype = (BillType)model.BillType;

            // The service is resolved on each call and bound before any Save, Pass, Auditing or
            // RedWord call.
            var service = Manger.Resolve<TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.IAllotPriceBillAppService> ();
            service.Bind(BillType);

            if (!model.IsRedWord) //非红冲
            {
                // An empty store ID falls back to 2; the same value sets the period and is stamped
                // on the header and on every line.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                // BillNumberId parses EditBillNumberID only when IfEditBill is "1". PrePriceNum
                // parses PriceType as a SalePriceTypeEnum value and throws when it matches none.
                // CreateDate is the current time formatted to milliseconds and parsed back,
                // dropping finer ticks. Convert.ToInt32 turns a null ID string such as DID into 0.
                AllotPriceBillInput header = new AllotPriceBillInput
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ModifyAuditBill = 0, RedWord = 0,
                    Poster = 0, Reviser = 0,
                    WriteOff = 0, RedReason = "", CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    SkipVirtualStock = model.SkipVirtualStock,
                    PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
                    Period = this.GetPeriod(model.ZTDBName, sid),
                    Draft = model.Draft,
                    DID = Convert.ToInt32(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    MakerName = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    KInID = Convert.ToInt32(model.BillHeadData.KIDIn),
                    KInFullName = model.BillHeadData.KTypeNameIn,
                    KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),
                    KOutFullName = model.BillHeadData.KTypeNameOut,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = bntype,
                    BillCode = model.BillHeadData.BillCode,
                    ATID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    FileIDList = "",
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };

                // The mobile app needs this import type to be set.
                header.ImportType = 1000;  //手机需要



                // Any ID of zero or less, including one parsed from an edit request, is turned
                // into -1 so the service files the bill as a new one.
                if (header.BillNumberId <= 0)
                {
                    header.BillNumberId = -1;
                }


                // Details keep the body order and reach the service only after the loop, through
                // header.Details.
                List<AllotPriceBillInputDetail> details = new List<AllotPriceBillInputDetail>();

                //-------------------------------手机的库区默认值处理-----------------
                TelriDor.VelraLia.Dto.Model.StockCargoModel stockincargo = new TelriDor.VelraLia.Dto.Model.StockCargoModel();
                // These two holders are reused across lines and overwritten only when a line lacks
                // an area.
                TelriDor.VelraLia.Dto.Model.StockCargoModel stockoutcargo = new TelriDor.VelraLia.Dto.Model.StockCargoModel();
                //-------------------------------手机的库区默认值处理------------------

                int rowindex = 0;
                // Each body item is updated in place, so the default areas also end up in the
                // caller's request object.
                foreach (BillBodyDataItem dt in model.BillBodyData)
                {
                    //序列号处理
                    string strserial = "";

                    //-------------------------------手机的库区默认值处理-----------------
                    if (string.IsNullOrEmpty(dt.CargoIDIn) || dt.CargoIDIn == "0")
                    {
                        // The lookup uses the line's own in-warehouse, while the detail below
                        // takes KInID from the header. When no area is found the value stays empty
                        // or "0", and Convert.ToInt32 then gives 0.
                        stockincargo = this.GetStockCargoInfo(model.ZTDBName, dt.KIDIn);

                        if (stockincargo != null)
                        {
                            dt.CargoIDIn = stockincargo.CargoID;
                            dt.CargoNameIn = stockincargo.CargoFullName;
                        }

                    }
                    // The out-side area gets the same default from the line's out-warehouse.
                    if (string.IsNullOrEmpty(dt.CargoIDOut) || dt.CargoIDOut == "0")
                    {
                        stockoutcargo = this.GetStockCargoInfo(model.ZTDBName, dt.KIDOut);

                        if (stockoutcargo != null)
                        {
                            dt.CargoIDOut = stockoutcargo.CargoID;
                            dt.CargoNameOut = stockoutcargo.CargoFullName;
                        }
                    }
                    //-------------------------------手机的库区默认值处理------------------

                    if (dt.BodySerialList != null && dt.BodySerialList.Count > 0)
                    {
                        // Serials are joined with "я" before the first serial and after each one,
                        // so serials A and B become "яAяBя"; a line with no serials sends an empty
                        // string.
                        strserial = "я";
                        foreach (BodySerialList dtserial in dt.BodySerialList)
                        {
                            // Each serial is trimmed, so surrounding spaces never reach the joined
                            // text.
                            strserial += dtserial.Serial.ToString().Trim() + "я";
                        }
                    }

                    // Price is the per-base-unit price: UnitPrice 12 with UnitRate 6 gives 2, and
                    // a UnitRate of 0 throws DivideByZeroException. IsBaseUnitID is true only when
                    // the MUID and UID strings are equal. Side-unit fields fall back to UID -1, an
                    // empty name, rate 0 and quantity 0 when SideUID or the value is empty.
                    // ShowOrder comes from RowNum, while __RowIndex is the zero-based loop
                    // position.
                    details.Add(new AllotPriceBillInputDetail
                    {
                        ID = string.IsNullOrEmpty(dt.EditDetailID) ? -1 : int.Parse(dt.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowindex,
                        KInID = Convert.ToInt32(model.BillHeadData.KIDIn),
                        KInFullName = model.BillHeadData.KTypeNameIn,
                        KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),
                        KOutFullName = model.BillHeadData.KTypeNameOut,
                        InCargoID = Convert.ToInt32(dt.CargoIDIn),
                        InCargoFullName = dt.CargoNameIn,
                        OutCargoID = Convert.ToInt32(dt.CargoIDOut),
                        OutCargoFullName = dt.CargoNameOut,
                        PID = int.Parse(dt.PID),
                        FullName = dt.PTypeName,
                        UserCode = dt.PTypeCode,
                        IsBaseUnitID = dt.MUID == dt.UID ? 1 == 1 : 0 == 1,
                        CostingMethod = int.Parse(dt.CostingMethod),
                        Qty = decimal.Parse(dt.BaseQty),
                        MQty = decimal.Parse(dt.UnitQty),
                        Price = decimal.Parse(dt.UnitPrice) / decimal.Parse(dt.UnitRate),
                        MPrice = decimal.Parse(dt.UnitPrice),
                        UID = int.Parse(dt.UID),
                        MUID = int.Parse(dt.MUID),
                        MUnitRate = decimal.Parse(dt.UnitRate),
                        MUnitMsg = "",
                        GoodsNumber = dt.GoodsNumber,
                        GoodsCostPrice = string.IsNullOrEmpty(dt.GoodsCostPrice) ? 0.00M : decimal.Parse(dt.GoodsCostPrice),
                        ProduceDate = dt.ProduceDate,
                        ValidDate = dt.ValidDate,
                        FloatUID = string.IsNullOrEmpty(dt.SideUID) ? -1 : int.Parse(dt.SideUID),
                        FloatUnit = dt.SideUnitName == null ? "" : dt.SideUnitName,
                        FloatUnitRate = string.IsNullOrEmpty(dt.SideUnitRate) ? 0m : decimal.Parse(dt.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(dt.SideUID) ? 0.00M : decimal.Parse(dt.SideUnitQty),
                        Serial = strserial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = dt.Comment,
                        RedWord = 0,
                        Draft = model.Draft,
                        SID = sid,
                        SFullName = model.BillHeadData.STypeName,
                        Total = Convert.ToDecimal(dt.Total),
                        ShowOrder = int.Parse(dt.RowNum)
                    });

                    // The counter advances once per added detail, so the first line has index 0.
                    rowindex++;
                }

                header.Details = details;



                // A draft is only saved, while a non-draft is posted; both results then go through
                // the same error and audit check below.
                if (model.Draft)
                {
                    _BillResultOutput = service.Save(header);
                }
                else
                {
                    _BillResultOutput = service.Pass(header);
                }

                // Errors are returned before auditing, so a failed save or post is never audited.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    // The errors come back exactly as the save or post returned them.
                    return _BillResultOutput;
                }
                else if (_BillResultOutput.Result.Type == global::TelriDor.Web.Core.Billings.MsgType.Success)
                {

                    // Auditing needs the bill ID the save or post gave back, since a new bill was
                    // sent with -1.
                    header.BillNumberId = _BillResultOutput.Result.BillNumberid;
                    // The audit result replaces the earlier one, so the caller sees the audit's
                    // outcome rather than the save's.
                    _BillResultOutput = service.Auditing(header);

                }
                // A result with no errors but a non-success type is returned without auditing.
                return _BillResultOutput;


            }
            else  //是红冲
            {
                // A reversal ignores the head and body data and only uses the reversal parameters.
                return service.RedWord(model.BillAuditRedWordParam, false);
            }

        }

        #endregion

        #region 库存盘点单提交三合一
        /// <summary>
        /// 01库存盘点单提交三合一
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public TelriDor.Web.Core.Billings.BillResultOutput StockCheckBill(SubmitBillReqData model)
        {
            // Only the header's in-warehouse is used; this bill has no out side and no period is
            // set on it.
            BillType bntype = (BillType)model.BillType;

            int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

            var service = Manger.Resolve<TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.IStockCheckBillAppService>();
            service.Bind(BillType);

            // The book-wide costing method is read once per bill rather than once per line.
            int costingmethod = GetCosting(model.ZTDBName);

            // Unlike the price-adjustment bill, IfEditBill is ignored and the bill always starts
            // as new. StockQtyEndDate is today at midnight, and the repair and serial checks are
            // switched off.
            StockCheckBillInput header = new StockCheckBillInput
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
                BillType = bntype,
                BillCode = model.BillHeadData.BillCode,
                StockQtyEndDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")),
                IfRepair = false,
                IfSerialCheck = false,
                Comment = model.BillHeadData.Comment,
            };
            // The header is always built with -1, so this check never changes it here.
            if (header.BillNumberId <= 0)
            {
                header.BillNumberId = -1;
            }

            List<StockCheckBillInputDetai> details = new List<StockCheckBillInputDetai>();

            //-------------------------------手机的库区默认值处理-----------------
            TelriDor.VelraLia.Dto.Model.StockCargoModel stockincargo = new TelriDor.VelraLia.Dto.Model.StockCargoModel();
            //-------------------------------手机的库区默认值处理------------------

            int rowindex = 0;
            foreach (BillBodyDataItem dt in model.BillBodyData)
            {
                //序列号处理
                string strserial = "";

                //-------------------------------手机的库区默认值处理-----------------
                if (string.IsNullOrEmpty(dt.CargoIDIn) || dt.CargoIDIn == "0")
                {
                    // Only the in-side area needs a default, because each stock-count line records
                    // a single area.
                    stockincargo = this.GetStockCargoInfo(model.ZTDBName, dt.KIDIn);

                    if (stockincargo != null)
                    {
                        dt.CargoIDIn = stockincargo.CargoID;
                        dt.CargoNameIn = stockincargo.CargoFullName;
                    }

                }
                //-------------------------------手机的库区默认值处理------------------


                int ptypecostingmethod = costingmethod;
                // A book-wide costing method of 4 is resolved per product by looking up that
                // product's own method; any other value applies to every line unchanged.
                if (costingmethod == 4)
                {
                    // This lookup runs once per line, and int.Parse throws when PID is empty or
                    // not a number.
                    ptypecostingmethod = GetPTypeCostingMethod(model.ZTDBName, int.Parse(dt.PID));
                }

                // The resolved method only decides the cost price; the detail's CostingMethod
                // below still comes from the line's own CostingMethod string.
                if (ptypecostingmethod != 3)
                {
                    // The value -1 marks the line as having no entered cost price for this costing
                    // method.
                    dt.GoodsCostPrice = "-1";
                }
                else
                {
                    if (dt.GoodsCostPrice.IsNullOrWhiteSpace())
                    {
                        // A blank cost price becomes "0" so decimal.Parse below succeeds; for
                        // method 3 a supplied value is kept as typed.
                        dt.GoodsCostPrice = "0";
                    }
                }


                if (dt.BodySerialList != null && dt.BodySerialList.Count > 0)
                {
                    // Same joining scheme as the price-adjustment bill, so both services receive
                    // serials in one format.
                    strserial = "я";
                    foreach (BodySerialList dtserial in dt.BodySerialList)
                    {
                        strserial += dtserial.Serial.ToString().Trim() + "я";
                    }
                }
                // The serial length is taken after joining and counts the separators, so two
                // 3-character serials give 3 + 3 + 3 separators = 9.
                int sttttt = strserial.Length;
                // Book quantities derive from StockQty: a StockQty of 5 with UnitRate 12 gives
                // Stockmqty 60, and with SideUnitRate 2 gives StockFloatQty 10. StockFloatQty uses
                // Convert.ToDecimal, which reads a null StockQty or SideUnitRate as 0.
                // GoodsCostOrder defaults to 0 when empty.
                details.Add(new StockCheckBillInputDetai
                {
                    BillType = bntype,
                    __RowIndex = rowindex,
                    KID = Convert.ToInt32(model.BillHeadData.KIDIn),
                    CargoID = Convert.ToInt32(dt.CargoIDIn),
                    CargoFullName = dt.CargoNameIn,
                    PID = int.Parse(dt.PID),
                    FullName = dt.PTypeName,
                    UserCode = dt.PTypeCode,
                    CostingMethod = int.Parse(dt.CostingMethod),
                    Qty = decimal.Parse(dt.BaseQty),
                    MQty = decimal.Parse(dt.UnitQty),
                    GoodsNumber = dt.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(dt.GoodsCostOrder) ? 0 : int.Parse(dt.GoodsCostOrder),
                    GoodsCostPrice = decimal.Parse(dt.GoodsCostPrice),
                    ProduceDate = dt.ProduceDate,
                    ValidDate = dt.ValidDate,
                    FloatQty = string.IsNullOrEmpty(dt.SideUID) ? 0.00M : decimal.Parse(dt.SideUnitQty),
                    SerialLength = sttttt,
                    IfSerial = Convert.ToInt32(dt.IfSerial),
                    StockQty = string.IsNullOrEmpty(dt.StockQty) ? 0.00M : decimal.Parse(dt.StockQty),
                    Stockmqty = string.IsNullOrEmpty(dt.StockQty) ? 0.00M : decimal.Parse(dt.StockQty) * decimal.Parse(dt.UnitRate),
                    StockFloatQty = string.IsNullOrEmpty(dt.SideUID) ? 0.00M : Convert.ToDecimal(dt.StockQty) * Convert.ToDecimal(dt.SideUnitRate),
                    Serial = strserial,
                    Remarks1 = "",
                    Remarks2 = "",
                    RedWord = 0,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    ShowOrder = int.Parse(dt.RowNum)
                });

                rowindex++;

            }

            header.Details = details;

            // A stock-count bill is saved or posted but never audited here.
            if (model.Draft)
            {
                // The result of Save or Pass goes back unchanged, errors included.
                return service.Save(header);
            }
            else
            {
                return service.Pass(header);
            }

        }

        #endregion
    }
}
