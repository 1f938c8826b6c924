using AutoMapper;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using TelriDor.VelraLia.Dto;
using Microsoft.CSharp.RuntimeBinder;
namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {

        public BillResultOutput SaleBill(SubmitBillReqData model)
        {
            BillResultOutput billResultOutput = new BillResultOutput(new BillHandleResult());
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }
            BillType billType = (BillType)model.BillType;
            this.BillType = billType;
            ISaleBillAppService saleBillAppService = Manger.Resolve<ISaleBillAppService>();
            saleBillAppService.Bind(this.BillType, null);
            if (!model.IsRedWord)
            {
                int sid = (!string.IsNullOrEmpty(model.BillHeadData.SID)) ? int.Parse(model.BillHeadData.SID) : 2;
                bool bFlag = false;
                int payAid = 0;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    int count = model.BillPayDataList.Count;
                    if (count.Equals(1))
                    {
                        payAid = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        payAid = -9999;
                        bFlag = true;
                    }
                }
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || (model.BillHeadData.SourceBillType == "NULL"))
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }
                if (model.BillHeadData.FeePayType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.FeePayType = "0";
                }
                SaleBillInput saleBillInput = new SaleBillInput
                {
                    BillNumberId = new long?((model.BillHeadData.IfEditBill == "1") ? long.Parse(model.BillHeadData.EditBillNumberID) : -1L),
                    ModifyAuditBill = 0,
                    BillCode = model.BillHeadData.BillCode,
                    EID = new int?((string.IsNullOrEmpty(model.BillHeadData.EID)) ? 0 : int.Parse(model.BillHeadData.EID)),
                    EFullName = model.BillHeadData.ETypeName,
                    IsIni = isIni,
                    BillType = this.BillType,
                    SID = new int?(sid),
                    SkipVirtualStock = model.SkipVirtualStock,
                    FromBillType = new int?(model.SourceBillType),
                    FromBillNumberID = new int?((string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID)) ? (-1) : int.Parse(model.BillHeadData.SourceBillNumberID)),
                    SFullName = model.BillHeadData.STypeName,
                    KOutID = new int?(int.Parse(model.BillHeadData.KIDOut)),
                    KOutFullName = model.BillHeadData.KTypeNameOut,
                    BillDate = model.BillHeadData.BillDate,
                    Maker = new int?(int.Parse(model.BillHeadData.UserID)),
                    MakerName = model.BillHeadData.UserName,
                    DID = new int?((string.IsNullOrEmpty(model.BillHeadData.DID)) ? 0 : int.Parse(model.BillHeadData.DID)),
                    DFullName = model.BillHeadData.DTypeName,
                    RedWord = new int?(0),
                    Poster = new int?(0),
                    Reviser = new int?(0),
                    WriteOff = new int?(0),
                    RedReason = "",
                    CarrierUnitID = new int?(0),
                    CheckIndex = -1
                };
                decimal num = 0m;
                saleBillInput.VipCzMoney = new decimal?(num);
                saleBillInput.VipId = new int?(-1);
                saleBillInput.AuditorName = "";
                saleBillInput.Auditor = new int?(0);
                saleBillInput.CreateDate =Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                saleBillInput.PayTag = "0";
                saleBillInput.PrePriceNum = (int)((SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType));
                saleBillInput.AlertDay = new int?(9999);
                saleBillInput.IfMulAccount = bFlag;
                saleBillInput.Draft = model.Draft;
                saleBillInput.BID = new int?((string.IsNullOrEmpty(model.BillHeadData.BID)) ? 0 : int.Parse(model.BillHeadData.BID));
                saleBillInput.BFullName = model.BillHeadData.BTypeName;
                saleBillInput.DealBID = new int?((string.IsNullOrEmpty(model.BillHeadData.DealBID)) ? 0 : int.Parse(model.BillHeadData.DealBID));
                saleBillInput.DealBName = model.BillHeadData.DealBTypeName;
                saleBillInput.ARAPACID = new int?(0);
                saleBillInput.TotalQty = new decimal?(Convert.ToDecimal(model.BillHeadData.BillQty));
                saleBillInput.CID = new int?(Convert.ToInt32(model.BillHeadData.CID));
                saleBillInput.CFullName = model.BillHeadData.CurrencyName;
                saleBillInput.Rate = new decimal?(Convert.ToDecimal(model.BillHeadData.Rate));
                saleBillInput.Discount = new decimal?(Convert.ToDecimal(model.BillHeadData.Discount));
                saleBillInput.Tax = new decimal?(Convert.ToDecimal(model.BillHeadData.TaxRate));
                saleBillInput.AID = new int?(payAid);
                saleBillInput.NTaxMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.NTaxMoney));
                saleBillInput.TaxMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.TaxMoney));
                num = 0m;
                saleBillInput.NServiceDiscountMoney = new decimal?(num);
                num = 0m;
                saleBillInput.ServiceDiscountMoney = new decimal?(num);
                saleBillInput.NDiscountMoney = new decimal?((string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney)) ? decimal.Zero : decimal.Parse(model.BillHeadData.NDiscountMoney));
                saleBillInput.DiscountMoney = new decimal?((string.IsNullOrEmpty(model.BillHeadData.DiscountMoney)) ? decimal.Zero : decimal.Parse(model.BillHeadData.DiscountMoney));
                saleBillInput.PreferenceMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.PreferenceTotal));
                saleBillInput.NPreferenceMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.NPreferenceTotal));
                saleBillInput.TotalMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.BillTaxTotal));
                saleBillInput.NTotalMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.NBillTaxTotal));
                saleBillInput.TotalInMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.PayTotal));
                saleBillInput.NTotalInMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.NPayTotal));
                saleBillInput.FileIDList = "";
                saleBillInput.TotalFee = new decimal?(Convert.ToDecimal(model.BillHeadData.FeeTotal));
                saleBillInput.NTotalFee = new decimal?(Convert.ToDecimal(model.BillHeadData.NFeeTotal));
                saleBillInput.FeeTotalInMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.FeePayTotal));
                saleBillInput.NFeeTotalInMoney = new decimal?(Convert.ToDecimal(model.BillHeadData.NFeePayTotal));
                saleBillInput.FeePayType = ((model.BillHeadData.FeePayType == "0") ? FeePayType.ValetAdvances : FeePayType.WePay);
                saleBillInput.Explain = model.BillHeadData.Explain;
                saleBillInput.Comment = model.BillHeadData.Comment;
                SaleBillInput saleBill = saleBillInput;
                saleBill.Period = new int?(this.GetPeriod(model.ZTDBName, sid));
                saleBill.ImportType = new int?(1000);
                if (saleBill.BillNumberId <= 0L)
                {
                    saleBill.BillNumberId = new long?(-1L);
                }
          

                List<SaleInputDetail> list = new List<SaleInputDetail>();
                List<FeeAccountEntity> feeAccountEntities = new List<FeeAccountEntity>();
                List<FeeDetailEntity> feeDetails = new List<FeeDetailEntity>();
                StockCargoModel stockCargoModel = new StockCargoModel();
                bool gift = false;
                int i = 0;
                int rowIndex;
                foreach (BillBodyDataItem current in model.BillBodyData)
                {
                    string text = "";
                    string text2 = "";
                    string text3 = "";
                    int serialLength = 0;
                    if (string.IsNullOrEmpty(current.CargoIDOut) || current.CargoIDOut == "0")
                    {
                        stockCargoModel = this.GetStockCargoInfo(model.ZTDBName, current.KIDOut);
                        if (stockCargoModel != null)
                        {
                            current.CargoIDOut = stockCargoModel.CargoID;
                            current.CargoNameOut = stockCargoModel.CargoFullName;
                        }
                    }
                    if (current.BodySerialList != null && current.BodySerialList.Count > 0)
                    {
                        text = "я";
                        foreach (BodySerialList current2 in current.BodySerialList)
                        {
                            text = text + current2.Serial.Trim() + "я";
                            text2 = text2 + current2.Comment1.Trim() + "я";
                            text3 = text3 + current2.Comment2.Trim() + "я";
                        }
                    }
                    serialLength = text.Length;
                    if (current.GiftType == "1")
                    {
                        gift = true;
                    }
                    else
                    {
                        gift = false;
                    }
                    SaleInputDetail item = new SaleInputDetail
                    {
                        Id = new int?((string.IsNullOrEmpty(current.EditDetailID)) ? -1 : int.Parse(current.EditDetailID)),
                        BillNumberId = new long?((model.BillHeadData.IfEditBill == "1") ? long.Parse(model.BillHeadData.EditBillNumberID) : -1L),
                        __RowIndex = (rowIndex = i),
                        KID = new int?(Convert.ToInt32(current.KIDOut)),
                        KFullName = current.KTypeNameOut,
                        CargoID = new int?((string.IsNullOrEmpty(current.CargoIDOut)) ? 0 : int.Parse(current.CargoIDOut)),
                        CargoFullName = current.CargoNameOut,
                        PID = new int?(int.Parse(current.PID)),
                        FullName = current.PTypeName,
                        UserCode = current.PTypeCode,
                        IsService = false,
                        CostingMethod = int.Parse(current.CostingMethod),
                        OrderBillType = new int?((int)(StringExtensions.IsNullOrWhiteSpace(current.OrderBillType) ? BillTypeToId.NULL : ((BillTypeToId)Enum.Parse(typeof(BillTypeToId), current.OrderBillType)))),
                        OrderBillNumberID = new int?((string.IsNullOrEmpty(current.OrderBillNumberID)) ? -1 : int.Parse(current.OrderBillNumberID)),
                        OrderBillID = new int?((string.IsNullOrEmpty(current.OrderDetailID)) ? -1 : int.Parse(current.OrderDetailID)),
                        PriceSource = current.PriceSource,
                        IsGift = gift,
                        Qty = new decimal?(decimal.Parse(current.BaseQty)),
                        MQty = new decimal?(decimal.Parse(current.UnitQty)),
                        Price = new decimal?(decimal.Parse(current.UnitPrice) / decimal.Parse(current.UnitRate)),
                        NPrice = new decimal?(decimal.Parse(current.NUnitPrice) / decimal.Parse(current.UnitRate)),
                        MPrice = new decimal?(decimal.Parse(current.UnitPrice)),
                        NMPrice = new decimal?(decimal.Parse(current.NUnitPrice)),
                        Tax = new decimal?(decimal.Parse(current.TaxRate)),
                        TaxPrice = new decimal?(decimal.Parse(current.TaxPrice) / decimal.Parse(current.UnitRate)),
                        NTaxPrice = new decimal?(decimal.Parse(current.NTaxPrice) / decimal.Parse(current.UnitRate)),
                        MTaxPrice = new decimal?(decimal.Parse(current.TaxPrice)),
                        NMTaxPrice = new decimal?(decimal.Parse(current.NTaxPrice)),
                        TaxMoney = new decimal?(decimal.Parse(current.TaxMoney)),
                        NTaxMoney = new decimal?(decimal.Parse(current.NTaxMoney)),
                        Total = new decimal?(decimal.Parse(current.Total)),
                        NTotal = new decimal?(decimal.Parse(current.NTotal)),
                        TaxTotal = new decimal?(decimal.Parse(current.TaxTotal)),
                        NTaxTotal = new decimal?(decimal.Parse(current.NTaxTotal)),
                        Discount = new decimal?(decimal.Parse(current.Discount)),
                        DiscountPrice = new decimal?(decimal.Parse(current.DiscountPrice) / decimal.Parse(current.UnitRate)),
                        NDiscountPrice = new decimal?(decimal.Parse(current.NDiscountPrice) / decimal.Parse(current.UnitRate)),
                        MDiscountPrice = new decimal?(decimal.Parse(current.DiscountPrice)),
                        NMDiscountPrice = new decimal?(decimal.Parse(current.NDiscountPrice)),
                        DiscountTotal = new decimal?(decimal.Parse(current.DiscountTotal)),
                        NDiscountTotal = new decimal?(decimal.Parse(current.NDiscountTotal)),
                        UID = new int?(int.Parse(current.UID)),
                        MUID = new int?(int.Parse(current.MUID)),
                        MUnitRate = new decimal?(decimal.Parse(current.UnitRate)),
                        MUnitMsg = "",
                        ItemId = new int?(0),
                        GoodsNumber = current.GoodsNumber,
                        GoodsCostOrder = (string.IsNullOrEmpty(current.GoodsCostOrder) ? 0 : int.Parse(current.GoodsCostOrder)),
                        GoodsCostPrice = new decimal?((string.IsNullOrEmpty(current.GoodsCostPrice)) ? decimal.Zero : decimal.Parse(current.GoodsCostPrice)),
                        GoodsCostTotal = new decimal?((string.IsNullOrEmpty(current.GoodsCostPrice)) ? decimal.Zero : decimal.Parse(current.BaseQty) * decimal.Parse(current.GoodsCostPrice)),
                        ProduceDate =current.ProduceDate,
                        ValidDate = current.ValidDate,
                        OutFacotryDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        FloatUID = new int?((string.IsNullOrEmpty(current.SideUID)) ? -1 : int.Parse(current.SideUID)),
                        FloatUnit = current.SideUnitName ?? "",
                        FloatUnitRate = new decimal?((string.IsNullOrEmpty(current.SideUnitRate)) ? 0m : (decimal.Parse(current.SideUnitRate))),
                        FloatUnitMsg = "",
                        FloatQty = new decimal?((string.IsNullOrEmpty(current.SideUID)) ? decimal.Zero : decimal.Parse(current.SideUnitQty)),
                        Serial = text,
                        Remarks1 = text2,
                        Remarks2 = text3,
                        IfSerial = ((string.IsNullOrEmpty(current.IfSerial)) ? 0 : int.Parse(current.IfSerial)),
                        SerialLength = new int?(serialLength),
                        Remarks = current.Comment
                    };
                    num = 0m;
                    item.BackQty = new decimal?(num);
                    item.RedWord = new int?(0);
                    item.EID = new int?((string.IsNullOrEmpty(model.BillHeadData.EID)) ? 0 : int.Parse(model.BillHeadData.EID));
                    item.EUserCode = model.BillHeadData.ETypeCode;
                    item.EFullName = model.BillHeadData.ETypeName;
                    // 新增明细费用
                    item.TotalFee = current.BodyShareFeeList.Count > 0 ? current.BodyShareFeeList.Sum(x => decimal.Parse(x.FeeTotal)) : decimal.Zero;
                    item.NTotalFee = current.BodyShareFeeList.Count > 0 ? current.BodyShareFeeList.Sum(x => decimal.Parse(x.NFeeTotal)) : decimal.Zero;
                    list.Add(item);

                    // 新增费用分摊
                    if (current.BodyShareFeeList.Count > 0)
                    {
                        current.BodyShareFeeList.ForEach(x =>
                        {
                            var fee = new FeeDetailEntity
                            {
                                BillType = (int)billType,
                                __RowIndex = i,
                                TotalFee = decimal.Parse(x.FeeTotal),
                                NTotalFee = decimal.Parse(x.NFeeTotal)
                            };

                            if (StringExtensions.IsNotNullOrWhiteSpace(x.FeeAID))
                            {
                                fee.FeeAID = int.Parse(x.FeeAID);
                            }

                            feeDetails.Add(fee);
                        });
                    }

                    rowIndex = i;
                    i = rowIndex + 1;
                }
                saleBill.Details = list;
                foreach (BillFeeData current3 in model.BillFeeDataList)
                {
                    List<FeeMulAccountDetailEntity> mulAccountDetails = new List<FeeMulAccountDetailEntity>();
                    int feePayAid = -1;
                    if (current3.FeePayDataList.Count > 0)
                    {
                        current3.FeePayDataList.ForEach(x =>
                        {
                            mulAccountDetails.Add(new FeeMulAccountDetailEntity
                            {
                                BillType = billType,
                                FeePayAID = long.Parse(x.AID),
                                TotalInMoney = decimal.Parse(x.PayTotal),
                                NTotalInMoney = decimal.Parse(x.NPayTotal)
                            });
                        });
                        feePayAid = int.Parse(current3.FeePayDataList.FirstOrDefault().AID);
                    }
                    feeAccountEntities.Add(new FeeAccountEntity
                    {
                        FeeAID = (model.BillHeadData.FeePayType == "0") ? 0 : int.Parse(current3.FeeAID),
                        FeePayAID = ((current3.FeePayDataList.Count > 1) ? (-9999) : feePayAid),
                        AFullName = ((current3.FeePayDataList.Count > 1) ? "【多账户】" : ""),
                        FeeBID = int.Parse(current3.BID),
                        TotalFee = decimal.Parse(current3.FeeTotal),
                        NTotalFee = decimal.Parse(current3.NFeeTotal),
                        TotalInMoney = decimal.Parse(current3.FeePayTotal),
                        NTotalInMoney = decimal.Parse(current3.NFeePayTotal),
                        FullName = ((model.BillHeadData.FeePayType == "0") ? "" : "运杂费"),
                        FeeMulAccountDetails = mulAccountDetails
                    });
                }
                saleBill.FeeAccount = feeAccountEntities;
                saleBill.FeeDetails = feeDetails;
                List<ATypeDetailEntity> list2 = new List<ATypeDetailEntity>();
                foreach (BillPayDataList current4 in model.BillPayDataList ?? Enumerable.Empty<BillPayDataList>())
                {
                    List<ATypeDetailEntity> accountList = list2;
                    ATypeDetailEntity aTypeDetailEntity = new ATypeDetailEntity();
                    aTypeDetailEntity.AID = Convert.ToInt32(current4.AID);
                    aTypeDetailEntity.ATypeID = current4.ATypeID;
                    aTypeDetailEntity.AFullName = current4.ATypeName;
                    aTypeDetailEntity.BillType = model.BillType;
                    aTypeDetailEntity.VipId = ((!string.IsNullOrEmpty(current4.VipID)) ? int.Parse(current4.VipID) : -1);
                    aTypeDetailEntity.VipCardCode = current4.VipCardCode;
                    num = 0m;
                    aTypeDetailEntity.VipTotal = num;
                    aTypeDetailEntity.PayType = 0;
                    aTypeDetailEntity.Total = Convert.ToDecimal(current4.Total);
                    aTypeDetailEntity.TotalInMoney = Convert.ToDecimal(current4.Total);
                    aTypeDetailEntity.NTotalInMoney = Convert.ToDecimal(current4.NTotal);
                    aTypeDetailEntity.ParID = current4.ATypeID.Substring(0, Math.Max(0, current4.ATypeID.Length - 5));
                    aTypeDetailEntity.Comment = current4.Comment;
                    accountList.Add(aTypeDetailEntity);
                }
                saleBill.MultAType = list2;
                if (model.Draft)
                {
                    billResultOutput = saleBillAppService.Save(saleBill);
                }
                else
                {
                    billResultOutput = saleBillAppService.Pass(saleBill);
                }
                if (billResultOutput.Errors != null && billResultOutput.Errors.Count > 0)
                {
                    return billResultOutput;
                }
                if (billResultOutput.Result.Type == MsgType.WithBillConfirm && billResultOutput.Result.Message.Contains("会造成库存数量为负"))
                {
                    saleBill.CheckIndex = -1;
                    if (model.Draft)
                    {
                        billResultOutput = saleBillAppService.Save(saleBill);
                    }
                    else
                    {
                        billResultOutput = saleBillAppService.Pass(saleBill);
                    }
                }
                if (billResultOutput.Result.Type == MsgType.Success)
                {
                    saleBill.BillNumberId = new long?(billResultOutput.Result.BillNumberid);
                    billResultOutput = saleBillAppService.Auditing(saleBill);
                }
                Logger.Info("提交销售单返回json1：" + JsonConvert.SerializeObject(billResultOutput));
                return billResultOutput;
            }
            else
            {
                return saleBillAppService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
    }
}
